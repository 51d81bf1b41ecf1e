// Replacement for the maker's tournament library: the tournament levels ("Levels/Tournament").
public class TournamentLevelDatabase : LevelDatabase
{
	/// <summary>
	/// The level behind a tournament dot; dots past the last level start again at the first.
	/// </summary>
	public LevelProxy GetTournamentLevel(int dotId)
	{
		int count = NumberOfAvailableLevels;
		return GetLevel(count > 0 && dotId >= 0 ? dotId % count : dotId);
	}

	public override string GetAnalyticsDescriptor()
	{
		return "tournament";
	}
}
