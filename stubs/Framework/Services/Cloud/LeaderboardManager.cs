// Stand-in for the game server's friend leaderboards (LeaderboardManager): per-level scores kept by the stand-in server.
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Caches each level's friend leaderboard as the server last answered it. Only a signed-in user
/// has one (sign-in never succeeds here), and the server knows no other players, so a board holds
/// the player's own score at most. Lists are the game's List&lt;CloudScore&gt; (dynamic here).
/// </summary>
public class LeaderboardManager
{
	private readonly CloudClient cloudClient;
	private readonly Dictionary<int, object> cachedScores = new Dictionary<int, object>();

	public LeaderboardManager(CloudClient cloudClient)
	{
		this.cloudClient = cloudClient;
	}

	public event Action CachedCloudScoresChanged;

	/// <summary>
	/// The level's scores as last fetched, best first; null before a fetch or after a failed one.
	/// </summary>
	public dynamic GetCachedCloudScores(int levelId)
	{
		object scores;
		return cachedScores.TryGetValue(levelId, out scores) ? scores : null;
	}

	/// <summary>
	/// Fetches the level's board; an error (or no user) leaves null in the cache.
	/// </summary>
	public IEnumerator UpdateCachedCloudScoresCr(int levelId)
	{
		yield return null;
		cachedScores.Remove(levelId);
		if (!cloudClient.HasValidUser)
		{
			yield break;
		}
		Hashtable args = new Hashtable();
		args["leaderboards"] = new ArrayList { levelId };
		Hashtable answer;
		object error = cloudClient.Cloud.Call("leaderboards/getScores", args, out answer);
		if (error != null)
		{
			yield break;
		}
		Type scoreType = GameTypes.Find("CloudScore");
		Type listType = typeof(List<>).MakeGenericType(scoreType);
		IList list = (IList)Activator.CreateInstance(listType);
		Hashtable boards = answer["scores"] as Hashtable;
		ArrayList entries = boards != null ? boards[levelId.ToString()] as ArrayList : null;
		List<Hashtable> sorted = new List<Hashtable>();
		if (entries != null)
		{
			foreach (Hashtable entry in entries)
			{
				sorted.Add(entry);
			}
		}
		sorted.Sort((a, b) => Convert.ToInt32(b["score"]).CompareTo(Convert.ToInt32(a["score"])));
		foreach (Hashtable entry in sorted)
		{
			list.Add(JsonSerializer.HashtableToObject(scoreType, entry));
		}
		cachedScores[levelId] = list;
		if (CachedCloudScoresChanged != null)
		{
			CachedCloudScoresChanged();
		}
	}
}
