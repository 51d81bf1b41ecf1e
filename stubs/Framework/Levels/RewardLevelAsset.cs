// Replacement for the maker's level library (MainLevels): a reward entry (chest) in a level collection.
public class RewardLevelAsset : LevelCollectionEntry
{
	public string reward;

	public override LevelMetaData CreateMetaData(LevelCollectionEntry owner, int indexInOwner)
	{
		return new RewardLevelMetaData();
	}
}
