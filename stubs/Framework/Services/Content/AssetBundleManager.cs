// Stand-in for the maker's asset-bundle manager (AssetBundleManager): the list of downloadable bundles, which stays empty with no server to list them.
using System;
using System.Collections.Generic;

public class AssetBundleManager
{
	/// <summary>
	/// One bundle the content server offers.
	/// </summary>
	public class AssetBundleInfo
	{
		public string URL;
	}

	private readonly Dictionary<string, AssetBundleInfo> availableAssetBundles = new Dictionary<string, AssetBundleInfo>();

	/// <summary>
	/// Raised with the new list whenever it changes; it never changes here.
	/// </summary>
	public event Action<Dictionary<string, AssetBundleInfo>> AvailableAssetBundlesUpdated;

	/// <summary>
	/// Bundles by id: none, since no content server is reached.
	/// </summary>
	public Dictionary<string, AssetBundleInfo> AvailableAssetBundles
	{
		get { return availableAssetBundles; }
	}
}
