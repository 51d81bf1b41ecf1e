// Replacement for the maker's level library (MainLevels): metadata of a level database entry.
public class LevelMetaData
{
	/// <summary>
	/// Normal or Hard, from the database entry's "difficulty".
	/// </summary>
	public LevelDifficulty difficulty;
}
