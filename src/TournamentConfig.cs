/// <summary>
/// Tournament settings from the JSON key "TournamentConfig": the unlock levels, the tournament
/// lives and the prizes of each tier.
/// </summary>
public class TournamentConfig
{
	public TournamentConfig()
	{
		LevelNrRequiredForTournament = 20;
		LevelNrRequiredForSilver = 40;
		LevelNrRequiredForGold = 60;
		LifeRegenerationMaxCount = 5;
		LifeRegenerationTimeInSeconds = 1800;
		DurationInMinutes = 4320;
		Bronze = new TournamentRankConfig();
		Silver = new TournamentRankConfig();
		Gold = new TournamentRankConfig();
	}

	/// <summary>
	/// Human number of the main level the player must have unlocked to enter tournaments (Bronze).
	/// </summary>
	[JsonSerializable("LevelNrRequiredForTournament")]
	public int LevelNrRequiredForTournament { get; set; }

	[JsonSerializable("LevelNrRequiredForSilver")]
	public int LevelNrRequiredForSilver { get; set; }

	[JsonSerializable("LevelNrRequiredForGold")]
	public int LevelNrRequiredForGold { get; set; }

	[JsonSerializable("LifeRegenerationMaxCount")]
	public int LifeRegenerationMaxCount { get; set; }

	[JsonSerializable("LifeRegenerationTimeInSeconds")]
	public int LifeRegenerationTimeInSeconds { get; set; }

	/// <summary>
	/// How long a tournament runs from the moment it is joined.
	/// </summary>
	[JsonSerializable("DurationInMinutes")]
	public int DurationInMinutes { get; set; }

	[JsonSerializable("Bronze")]
	public TournamentRankConfig Bronze { get; set; }

	[JsonSerializable("Silver")]
	public TournamentRankConfig Silver { get; set; }

	[JsonSerializable("Gold")]
	public TournamentRankConfig Gold { get; set; }

	public TournamentRankConfig GetRankConfig(TournamentRank rank)
	{
		switch (rank)
		{
		case TournamentRank.Bronze:
			return Bronze;
		case TournamentRank.Silver:
			return Silver;
		case TournamentRank.Gold:
			return Gold;
		default:
			return null;
		}
	}

	public int GetLevelNrRequiredForRank(TournamentRank rank)
	{
		switch (rank)
		{
		case TournamentRank.Silver:
			return LevelNrRequiredForSilver;
		case TournamentRank.Gold:
			return LevelNrRequiredForGold;
		default:
			return LevelNrRequiredForTournament;
		}
	}
}
