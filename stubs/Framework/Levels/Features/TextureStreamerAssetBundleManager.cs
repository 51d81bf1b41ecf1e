// Replacement for the maker's map streaming library: the manager that streams map textures from asset bundles (maps ship as plain data: it only records the update requests).
public class TextureStreamerAssetBundleManager
{
	static TextureStreamerAssetBundleManager instance;

	public static TextureStreamerAssetBundleManager Instance
	{
		get { return instance ?? (instance = new TextureStreamerAssetBundleManager()); }
	}

	public DataProviderState DataProvider { get; private set; } = new DataProviderState();

	public class DataProviderState
	{
		/// <summary>
		/// Set when the map wants its asset bundles checked again.
		/// </summary>
		public bool PendingDoUpdateAssetBundles { get; set; }
	}
}
