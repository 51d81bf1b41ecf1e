// Replacement for the maker's level library (MainLevels): the main map's level database (levels and gates).
/// <summary>
/// Human numbers count only levels: a gate takes no number, so the level after gate 1 that
/// follows level 8 is level 9.
/// </summary>
public class MainLevelDatabase : LevelDatabase
{
	public override int GetHumanNumber(LevelProxy levelProxy)
	{
		if (!levelProxy.IsValid)
		{
			return 0;
		}
		if (levelProxy.Path.Length > 1)
		{
			return levelProxy.Index + 1;
		}
		int number = 0;
		for (int i = 0; i <= levelProxy.Index && i < LevelStubs.Count; i++)
		{
			if (!(LevelStubs[i].metaData is GateMetaData))
			{
				number++;
			}
		}
		// A gate shows the number of the level before it.
		return number;
	}

	/// <summary>
	/// The index of the level with this human number; -1 when there is none.
	/// </summary>
	public int GetIndexFromHumanNumber(int humanNumber)
	{
		int number = 0;
		for (int i = 0; i < LevelStubs.Count; i++)
		{
			if (!(LevelStubs[i].metaData is GateMetaData))
			{
				number++;
				if (number == humanNumber)
				{
					return i;
				}
			}
		}
		return -1;
	}
}
