/// <summary>
/// Holds an integer version and a URL prefix string.
/// </summary>
public class MapViewSegmentsAssetBundleConfig
{
	[JsonSerializable("Version")]
	public int Version { get; set; }

	[JsonSerializable("URLPrefix")]
	public string URLPrefix { get; set; }
}
