// Stand-in for the game server's friend leaderboards (LeaderboardManager): only a signed-in user has them.
using System;
using System.Collections;

/// <summary>
/// Each level's friend leaderboard belongs to a signed-in user; sign-in never succeeds here, so no
/// board is ever fetched and none is cached.
/// </summary>
public class LeaderboardManager
{
	public LeaderboardManager(CloudClient cloudClient)
	{
	}

	public event Action CachedCloudScoresChanged;

	/// <summary>
	/// The level's scores as last fetched: null, none is fetched.
	/// </summary>
	public dynamic GetCachedCloudScores(int levelId)
	{
		return null;
	}

	/// <summary>
	/// Fetches the level's board: with no user there is none.
	/// </summary>
	public IEnumerator UpdateCachedCloudScoresCr(int levelId)
	{
		yield return null;
	}
}
