// Replacement for the maker's level library (MainLevels): a level's difficulty as its database entry gives it.
public enum LevelDifficulty
{
	Normal,
	Hard
}
