// Replacement for the maker's level library (MainLevels): what a level database and a level group share.
public interface ILevelCollection
{
	int NumberOfAvailableLevels { get; }

	LevelCollectionEntry GetEntry(int index);

	/// <summary>
	/// The asset bundle the collection came from; levels ship as plain files, so this is null.
	/// </summary>
	UnityEngine.Object AssetBundle { get; }
}
