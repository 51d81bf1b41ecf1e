// Replacement for the maker's level library (MainLevels): a group of levels behind one map dot (a gate's quest levels, a challenge dot).
using System.Collections.Generic;

public class LevelGroupAsset : LevelCollectionEntry, ILevelCollection
{
	public List<LevelCollectionEntry> levels = new List<LevelCollectionEntry>();

	public int NumberOfAvailableLevels
	{
		get { return levels.Count; }
	}

	public LevelCollectionEntry GetEntry(int index)
	{
		return index >= 0 && index < levels.Count ? levels[index] : null;
	}

	public UnityEngine.Object AssetBundle
	{
		get { return null; }
	}

	/// <summary>
	/// A group carries gate metadata: gateIndex counts the groups before it in its owner.
	/// </summary>
	public override LevelMetaData CreateMetaData(LevelCollectionEntry owner, int indexInOwner)
	{
		return new GateMetaData { levelCount = levels.Count };
	}
}
