// Replacement for the maker's level library (MainLevels): metadata of a reward entry.
public class RewardLevelMetaData : LevelMetaData
{
}
