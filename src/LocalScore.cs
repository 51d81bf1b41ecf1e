/*
 * Stores leaderboard, score and video id under short JsonSerializable keys, plus a
 * SubmittedToCloud flag and no user id.
 */
using VelviNia.SynetroDB;

public class LocalScore
{
	public LocalScore()
	{
	}

	[JsonSerializable("l")]
	public int Leaderboard { get; set; }

	[JsonSerializable("s")]
	public int Score { get; set; }

	[JsonSerializable("v")]
	public int VideoId { get; set; }

	[JsonSerializable("sc")]
	public bool SubmittedToCloud { get; set; }
}
