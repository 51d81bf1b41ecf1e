// Replacement for the maker's daily quest library: the daily quest levels ("Levels/Daily"); a quest number past the last level starts again at the first.
public class DailyQuestLevelDatabase : MainLevelDatabase
{
	public override LevelProxy GetLevel(int levelIndex)
	{
		int count = NumberOfAvailableLevels;
		return new LevelProxy(this, count > 0 && levelIndex >= 0 ? levelIndex % count : levelIndex);
	}

	public override string GetAnalyticsDescriptor()
	{
		return "daily";
	}
}
