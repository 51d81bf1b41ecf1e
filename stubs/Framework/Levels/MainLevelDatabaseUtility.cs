// Replacement for the maker's level library (MainLevels): shortcuts over the main map's level database.
using VelviNia.PuzzleGame.MainLevels;

public static class MainLevelDatabaseUtility
{
	static MainLevelDatabase Database
	{
		get { return MainProgressionManager.Instance.GetDatabase(); }
	}

	public static bool IsLevelIdValid(int levelIndex)
	{
		return levelIndex >= 0 && levelIndex < Database.NumberOfAvailableLevels;
	}

	public static int GetHumanNumberFromLevelProxy(LevelProxy levelProxy)
	{
		return levelProxy.HumanNumber;
	}

	public static int GetIndexFromHumanNumber(int humanNumber)
	{
		return Database.GetIndexFromHumanNumber(humanNumber);
	}

	/// <summary>
	/// The 1-based number of the gate the player is at or has last passed; 0 before the first gate.
	/// </summary>
	public static int GetCurrentGateHumanNumber()
	{
		MainLevelDatabase database = Database;
		int farthest = MainProgressionManager.Instance.GetFarthestUnlockedLevelIndex();
		int gates = 0;
		for (int i = 0; i <= farthest && i < database.NumberOfAvailableLevels; i++)
		{
			if (database.GetLevelMetaData(i) is GateMetaData)
			{
				gates++;
			}
		}
		return gates;
	}
}
