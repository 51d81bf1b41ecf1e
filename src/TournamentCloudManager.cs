using System;
using System.Collections;
using System.Collections.Generic;
using BBCloud;
using UnityEngine;

/// <summary>
/// The game server's side of the tournament: joining a tier, submitting the score of each level and
/// reading back the leaderboards. Everything shown comes from the server's last answer; nothing is
/// invented here. The state answered by the server is cached until the next Update.
/// </summary>
public class TournamentCloudManager
{
	/// <summary>
	/// What the server answered when the end result was presented (rewarded) to the player.
	/// </summary>
	public enum PresentResult
	{
		Failed = 0,
		Presented = 1,
		AlreadyPresented = 2
	}

	/// <summary>
	/// The tier to join, numbered as TournamentRank.
	/// </summary>
	public enum Type
	{
		None,
		Bronze,
		Silver,
		Gold
	}

	/// <summary>
	/// One player's best score on one leaderboard, or the sum of their bests for the overall board.
	/// The owner is known by device id or user id, so players without an account are matched too.
	/// </summary>
	public class Score
	{
		[JsonSerializable("score")]
		public int score { get; set; }

		[JsonSerializable("stars")]
		public int stars { get; set; }

		[JsonSerializable("firstName")]
		public string FirstName { get; set; }

		[JsonSerializable("facebookId")]
		public string facebookId { get; set; }

		[JsonSerializable("deviceId")]
		public string DeviceId { get; set; }

		[JsonSerializable("userId")]
		public string UserId { get; set; }

		[JsonSerializable("leaderboard")]
		public int Leaderboard { get; set; }

		public bool IsOwnedByDeviceOrUser(string deviceId, string userId)
		{
			if (!string.IsNullOrEmpty(deviceId) && deviceId == DeviceId)
			{
				return true;
			}
			return !string.IsNullOrEmpty(userId) && userId == UserId;
		}

		public override string ToString()
		{
			return string.Format("{0}:{1}", string.IsNullOrEmpty(FirstName) ? (UserId ?? DeviceId) : FirstName, score);
		}
	}

	private readonly CloudClient cloudClient;

	private bool statusReceived;
	private bool joined;
	private bool resultPresented;
	private TournamentRank type = TournamentRank.None;
	private int tournamentId = -1;
	private int periodId = -1;
	private DateTime utcEndTime = DateTime.MinValue;
	private DateTime utcOpenUntil = DateTime.MinValue;
	private List<Score> scores = new List<Score>();

	public TournamentCloudManager(CloudClient cloudClient)
	{
		this.cloudClient = cloudClient;
	}

	public event Action TournamentStateUpdatedEvent;

	public event Action TournamentEndedEvent;

	/// <summary>
	/// True once a status has been read from the server.
	/// </summary>
	public bool TournamentValid
	{
		get { return statusReceived; }
	}

	public bool TournamentJoined
	{
		get { return statusReceived && joined; }
	}

	/// <summary>
	/// Joining is open while the player is in no tournament, or until the joining window closes.
	/// </summary>
	public bool TournamentOpen
	{
		get { return statusReceived && !joined && DateTime.UtcNow < utcOpenUntil; }
	}

	public bool TournamentEnded
	{
		get { return TournamentJoined && DateTime.UtcNow >= utcEndTime; }
	}

	public bool TournamentActive
	{
		get { return TournamentJoined && !TournamentEnded; }
	}

	/// <summary>
	/// The result is ready once the joined tournament has ended and the server has answered after
	/// the end, so the final standings are known.
	/// </summary>
	public bool IsTournamentResultReady
	{
		get { return TournamentEnded && lastUpdateUtc >= utcEndTime; }
	}

	public bool TournamentResultPreviouslyPresented
	{
		get { return resultPresented; }
	}

	public DateTime TournamentUtcEndTime
	{
		get { return joined ? utcEndTime : utcOpenUntil; }
	}

	public TournamentRank TournamentType
	{
		get { return type; }
	}

	public int TournamentId
	{
		get { return tournamentId; }
	}

	public int PeriodId
	{
		get { return periodId; }
	}

	private DateTime lastUpdateUtc = DateTime.MinValue;

	/// <summary>
	/// The overall board: each player's scores on all levels added up, best first.
	/// </summary>
	public List<Score> SortedOverallScores
	{
		get
		{
			Dictionary<string, Score> byOwner = new Dictionary<string, Score>();
			foreach (Score s in scores)
			{
				string owner = (s.UserId ?? string.Empty) + "|" + (s.DeviceId ?? string.Empty);
				Score total;
				if (!byOwner.TryGetValue(owner, out total))
				{
					total = new Score { FirstName = s.FirstName, facebookId = s.facebookId, DeviceId = s.DeviceId, UserId = s.UserId, Leaderboard = -1 };
					byOwner.Add(owner, total);
				}
				total.score += s.score;
				total.stars += s.stars;
			}
			List<Score> list = new List<Score>(byOwner.Values);
			list.Sort((a, b) => b.score.CompareTo(a.score));
			return list;
		}
	}

	/// <summary>
	/// The board of one level, best first. Null until a status has been read.
	/// </summary>
	public List<Score> GetSortedLeaderboardScores(int leaderboard)
	{
		if (!statusReceived)
		{
			return null;
		}
		List<Score> list = scores.FindAll(s => s.Leaderboard == leaderboard);
		list.Sort((a, b) => b.score.CompareTo(a.score));
		return list;
	}

	/// <summary>
	/// The player's own entry on a level board; an empty score when none was submitted yet.
	/// </summary>
	public Score GetMyLeaderboardScore(int leaderboard)
	{
		string deviceId = MyDeviceId;
		string userId = MyUserId;
		Score mine = scores.Find(s => s.Leaderboard == leaderboard && s.IsOwnedByDeviceOrUser(deviceId, userId));
		return mine ?? new Score { Leaderboard = leaderboard, DeviceId = deviceId, UserId = userId };
	}

	/// <summary>
	/// 1-based place of the player on the overall board, 0 when the player has no entry.
	/// </summary>
	public int GetMyPlacement()
	{
		List<Score> overall = SortedOverallScores;
		for (int i = 0; i < overall.Count; i++)
		{
			if (overall[i].IsOwnedByDeviceOrUser(MyDeviceId, MyUserId))
			{
				return i + 1;
			}
		}
		return 0;
	}

	private string MyDeviceId
	{
		get { return cloudClient.HasValidDevice ? cloudClient.CachedDevice.CloudId : string.Empty; }
	}

	private string MyUserId
	{
		get { return cloudClient.HasValidUser ? cloudClient.CachedMe.CloudId : string.Empty; }
	}

	public IEnumerator UpdateStatus(Action<object> callback)
	{
		object error = null;
		yield return Request<TournamentResponse>("tournament/status", new Hashtable(), (err, response) =>
		{
			error = err;
			if (err == null)
			{
				ReadResponse(response);
			}
		});
		if (callback != null)
		{
			callback(error);
		}
	}

	/// <summary>
	/// Refreshes the state from the server and tells the listeners; errors leave the cached state.
	/// </summary>
	public IEnumerator Update()
	{
		bool wasEnded = TournamentEnded;
		object error = null;
		yield return UpdateStatus(err => error = err);
		if (error != null)
		{
			yield break;
		}
		if (TournamentStateUpdatedEvent != null)
		{
			TournamentStateUpdatedEvent();
		}
		if (!wasEnded && TournamentEnded && TournamentEndedEvent != null)
		{
			TournamentEndedEvent();
		}
	}

	public IEnumerator Join(Type type, Action<object> callback)
	{
		Hashtable args = new Hashtable();
		args["type"] = (int)type;
		args["firstName"] = cloudClient.HasValidUser ? cloudClient.CachedMe.FirstName : string.Empty;
		args["facebookId"] = cloudClient.HasValidUser ? cloudClient.CachedMe.FacebookId : string.Empty;
		object error = null;
		yield return Request<TournamentResponse>("tournament/join", args, (err, response) =>
		{
			error = err;
			if (err == null)
			{
				ReadResponse(response);
			}
		});
		if (error == null && TournamentStateUpdatedEvent != null)
		{
			TournamentStateUpdatedEvent();
		}
		if (callback != null)
		{
			callback(error);
		}
	}

	/// <summary>
	/// Sends a level score. The server keeps the best score per player and level, so a lower one
	/// leaves the board as it is.
	/// </summary>
	public IEnumerator SubmitScore(int leaderboard, int score, Action<object> callback)
	{
		yield return SubmitScore(leaderboard, score, 0, callback);
	}

	public IEnumerator SubmitScore(int leaderboard, int score, int stars, Action<object> callback)
	{
		Hashtable args = new Hashtable();
		args["tournamentId"] = tournamentId;
		args["leaderboard"] = leaderboard;
		args["score"] = score;
		args["stars"] = stars;
		object error = null;
		if (!TournamentActive)
		{
			error = "Tournament is not active";
		}
		else
		{
			yield return Request<TournamentResponse>("tournament/submitScore", args, (err, response) =>
			{
				error = err;
				if (err == null)
				{
					ReadResponse(response);
				}
			});
		}
		if (callback != null)
		{
			callback(error);
		}
	}

	/// <summary>
	/// Tells the server the end result was shown. Its answer says whether it had been shown before,
	/// so a result is rewarded once.
	/// </summary>
	public IEnumerator PresentTournamentResult(Action<object, PresentResult> callback)
	{
		Hashtable args = new Hashtable();
		args["tournamentId"] = tournamentId;
		object error = null;
		PresentResult result = TournamentCloudManager.PresentResult.Failed;
		yield return Request<TournamentPresentResponse>("tournament/present", args, (err, response) =>
		{
			error = err;
			if (err == null)
			{
				result = response.PresentResult;
				ReadResponse(response);
			}
		});
		if (callback != null)
		{
			callback(error, result);
		}
	}

	/// <summary>
	/// Forgets the cached state, as if no status had been read yet.
	/// </summary>
	public void Reset()
	{
		statusReceived = false;
		joined = false;
		resultPresented = false;
		type = TournamentRank.None;
		tournamentId = -1;
		periodId = -1;
		utcEndTime = DateTime.MinValue;
		utcOpenUntil = DateTime.MinValue;
		lastUpdateUtc = DateTime.MinValue;
		scores.Clear();
	}

	private void ReadResponse(TournamentResponse tournamentResponse)
	{
		statusReceived = true;
		lastUpdateUtc = DateTime.UtcNow;
		joined = tournamentResponse.Joined;
		type = tournamentResponse.Type;
		tournamentId = tournamentResponse.TournamentId;
		periodId = tournamentResponse.PeriodId;
		resultPresented = tournamentResponse.ResultPresented;
		utcEndTime = lastUpdateUtc.AddSeconds(tournamentResponse.EndsInSeconds);
		utcOpenUntil = lastUpdateUtc.AddSeconds(tournamentResponse.ClosesInSeconds);
		scores = tournamentResponse.Scores;
	}

	private IEnumerator Request<T>(string method, Hashtable args, Action<object, T> callback) where T : Cloud.Response, new()
	{
		yield return cloudClient.Cloud.Request<T>(method, args, callback);
	}
}
