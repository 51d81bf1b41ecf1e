/// <summary>
/// The half of the saved settings that other players may read (through the cloud copy): progress,
/// sessions, play time and VIP status. The short keys are what the saved JSON holds.
/// </summary>
public class PublicUserSettings
{
	[JsonSerializable("lul")]
	public int LatestUnlockedLevel { get; set; }

	[JsonSerializable("mrl")]
	public int MaxReachedLevel { get; set; }

	[JsonSerializable("cqn")]
	public int CompletedQuestNumber { get; set; }

	[JsonSerializable("tsp")]
	public float TotalSecondsPlayed { get; set; }

	[JsonSerializable("vip")]
	public bool UserIsVip { get; set; }

	[JsonSerializable("sp")]
	public int SessionsPlayed { get; set; }

	/// <summary>
	/// Compares what the merge reads: progress, quests, sessions and VIP status. Play time changes
	/// every session and is not compared, so it alone never triggers an upload.
	/// </summary>
	public bool DataEqual(PublicUserSettings other)
	{
		return other != null &&
			LatestUnlockedLevel == other.LatestUnlockedLevel &&
			MaxReachedLevel == other.MaxReachedLevel &&
			CompletedQuestNumber == other.CompletedQuestNumber &&
			UserIsVip == other.UserIsVip &&
			SessionsPlayed == other.SessionsPlayed;
	}
}
