/*
 * Carries one score record (leaderboard, score, video id and user id), each property tagged with a
 * JsonSerializable key name.
 */
using VelviNia.SynetroDB;

public class CloudScore
{
	public CloudScore()
	{
	}

	[JsonSerializable("leaderboard")]
	public int Leaderboard { get; set; }

	[JsonSerializable("score")]
	public int Score { get; set; }

	[JsonSerializable("videoId")]
	public int VideoId { get; set; }

	[JsonSerializable("userId")]
	public string UserId { get; set; }
}
