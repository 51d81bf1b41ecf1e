// Stand-in for the maker's asset-bundle download helper (AssetBundleTools): hands back the engine stand-in's download, which reaches no network and reports an error.
using UnityEngine;

public static class AssetBundleTools
{
	public static WWW LoadFromCacheOrDownload(string url, int version)
	{
		return WWW.LoadFromCacheOrDownload(url, version);
	}
}
