// Replacement for the maker's level library (MainLevels): one line of a level database file.
public class LevelStub
{
	/// <summary>
	/// Resource path of the level file under Resources/Levels, e.g. "Main/Level01".
	/// </summary>
	public string file;

	public LevelDifficulty difficulty;

	public LevelCollectionEntry asset;

	public LevelMetaData metaData;
}
