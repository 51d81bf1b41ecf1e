// Stand-in for the maker's asset-bundle manager (AssetBundleManager): the list of bundles, which are the folders shipped in Resources/AssetBundles on this machine (no content server is reached).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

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

	public AssetBundleManager()
	{
		string folder = Path.GetFullPath(Path.Combine(Resources.RootPath, "AssetBundles"));
		if (Directory.Exists(folder))
		{
			foreach (string bundle in Directory.GetDirectories(folder))
			{
				availableAssetBundles[Path.GetFileName(bundle)] = new AssetBundleInfo { URL = "file://" + bundle };
			}
		}
	}

	/// <summary>
	/// Raised with the new list whenever it changes; it never changes here.
	/// </summary>
	public event Action<Dictionary<string, AssetBundleInfo>> AvailableAssetBundlesUpdated;

	/// <summary>
	/// Bundles by id: the local bundle folders, listed once.
	/// </summary>
	public Dictionary<string, AssetBundleInfo> AvailableAssetBundles
	{
		get { return availableAssetBundles; }
	}
}
