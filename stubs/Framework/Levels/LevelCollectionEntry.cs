// Replacement for the maker's level library (MainLevels): one entry of a level database (a level, a group of levels or a reward).
using UnityEngine;

/// <summary>
/// One entry of a level collection. The database reads its metadata once, when the entry loads.
/// </summary>
public class LevelCollectionEntry : ScriptableObject
{
	/// <summary>
	/// The resource path (under Resources/Levels) the entry was read from, or the database's own
	/// name for entries written inline.
	/// </summary>
	public string AssetName { get; set; }

	public virtual LevelMetaData CreateMetaData(LevelCollectionEntry owner, int indexInOwner)
	{
		return new LevelMetaData();
	}
}
