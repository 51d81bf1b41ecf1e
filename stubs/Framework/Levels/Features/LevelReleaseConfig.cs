// Replacement for the maker's level release library: the configuration's "LevelReleaseConfig" section.
/// <summary>
/// ReleasedLevels caps the main levels the map offers (0: all shipped levels).
/// </summary>
public class LevelReleaseConfig
{
	[JsonSerializable("ReleasedLevels")]
	public int ReleasedLevels { get; set; }
}
