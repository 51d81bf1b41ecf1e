// Replacement for the maker's level library (MainLevels): metadata of a gate (a group of quest levels).
public class GateMetaData : LevelMetaData
{
	/// <summary>
	/// Zero-based count of the gates (groups) before this one in its collection.
	/// </summary>
	public int gateIndex;

	public int levelCount;
}
