using System;
using System.Collections;
using System.Collections.Generic;
using BBCloud;
using Synetro;
using VelviNia.FeatureManager;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;
using UnityEngine;

/// <summary>
/// A challenge of levels and chests shared with other players. The player's entry (levels
/// completed, chests opened) lives on the game server and is cached here and in the prefs; a
/// completion the server did not receive is kept for a retry.
/// </summary>
public abstract class ChallengeManagerBase : FeatureTypeHandlerBase
{
	/// <summary>
	/// Version of the challenge this client plays; it picks the level of each challenge dot.
	/// </summary>
	public const int ClientChallengeVersion = 21;

	private const string PrefsState = "SocialChallengeState";

	private readonly CloudClient cloudClient;
	private readonly ConfigurationManager configurationManager;
	private ChallengeState state;
	private List<OtherPlayerEntry> otherPlayers = new List<OtherPlayerEntry>();
	private DateTime utcEndTime = DateTime.MinValue;

	protected ChallengeManagerBase(string featureType, CloudClient cloudClient, ConfigurationManager configurationManager) : base(featureType)
	{
		this.cloudClient = cloudClient;
		this.configurationManager = configurationManager;
		Instance = this;
	}

	public static ChallengeManagerBase Instance { get; private set; }

	public bool PlayingChallengeLevel { get; set; }

	public int PlayingDotId { get; set; }

	protected ChallengeConfig Config
	{
		get { return configurationManager.GetConfig<ChallengeConfig>(); }
	}

	#region State
	/// <summary>
	/// The player's entry as the server last answered it.
	/// </summary>
	public ChallengeState PublicState
	{
		get { return State; }
	}

	public ChallengeState PersistedState
	{
		get { return State; }
	}

	private ChallengeState State
	{
		get
		{
			if (state == null)
			{
				state = LoadState();
			}
			return state;
		}
	}

	private ChallengeState LoadState()
	{
		string json = SynetroPlayerPrefs.GetSecuredString(PrefsState, string.Empty);
		if (json.Length > 0)
		{
			Hashtable table = MiniJsonExtensions.hashtableFromJson(json);
			if (table != null)
			{
				ChallengeState loaded = JsonSerializer.HashtableToObject<ChallengeState>(table);
				if (loaded != null)
				{
					if (loaded.UserEntry == null)
					{
						loaded.UserEntry = new UserEntry();
					}
					return loaded;
				}
			}
		}
		return new ChallengeState();
	}

	private void Save()
	{
		SynetroPlayerPrefs.SetSecuredString(PrefsState, JsonSerializer.ObjectToHashtable(State).toJson());
	}

	public int GetPersistedUnsubmittedLevelCompleted()
	{
		return State.UnsubmittedLevelCompleted;
	}

	public void SetPersistedUnsubmittedLevelCompleted(int level)
	{
		State.UnsubmittedLevelCompleted = level;
		Save();
	}

	public void SetPersistedChallengeVersionForUnsubmittedLevelCompleted(int version)
	{
		State.UnsubmittedChallengeVersion = version;
		Save();
	}
	#endregion

	#region Progress
	/// <summary>
	/// The level after the highest completed one is open; the first level is always open.
	/// </summary>
	public int HighestLevelUnlocked
	{
		get
		{
			int last = Database.ChallengeLevels.NumberOfAvailableLevels - 1;
			return Mathf.Clamp(State.UserEntry.HighestLevelCompleted + 1, 0, Mathf.Max(0, last));
		}
	}

	/// <summary>
	/// Gate index of the last playable challenge level; -1 when the map has none.
	/// </summary>
	private int LastLevelIndex
	{
		get
		{
			int last = -1;
			for (int i = 0; i < Database.ChallengeLevels.NumberOfAvailableLevels; i++)
			{
				GateMetaData gate = Database.ChallengeLevels.GetLevel(i).LevelMetaData as GateMetaData;
				if (gate != null)
				{
					last = Mathf.Max(last, gate.gateIndex);
				}
			}
			return last;
		}
	}

	public bool IsLastLevel(int levelIndex)
	{
		return levelIndex >= LastLevelIndex;
	}

	public bool IsChallengeCompleted
	{
		get
		{
			int last = LastLevelIndex;
			return last >= 0 && State.UserEntry.HighestLevelCompleted >= last;
		}
	}

	/// <summary>
	/// Other players of the challenge who reached the level, as the server last listed them. The
	/// server knows only real players, so without others the list is empty.
	/// </summary>
	public List<string> GetOtherPlayersAtOrAfterLevel(int requiredPlayers, int level)
	{
		List<string> result = new List<string>();
		foreach (OtherPlayerEntry entry in otherPlayers)
		{
			// The server lists the player's own entry too; the player is counted by the callers.
			if (entry.ChallengeEntryId == State.UserEntry.ChallengeEntryId)
			{
				continue;
			}
			if (entry.HighestLevelCompleted >= level)
			{
				result.Add(entry.UserId);
			}
		}
		return result;
	}

	public int GetRequiredPlayersForChestRank(int rank)
	{
		ChallengeRewardConfig reward = GetRewardsForChestRank(rank);
		return reward != null ? reward.RequiredPlayers : 0;
	}

	public ChallengeRewardConfig GetRewardsForChestRank(int rank)
	{
		try
		{
			return Config.GetRewardConfig(rank);
		}
		catch (Exception)
		{
			// No rewards configured.
			return null;
		}
	}

	public string GetTimeRemainingForChallengeAsString()
	{
		DateTime end = utcEndTime != DateTime.MinValue ? utcEndTime : Config.GetExpirationDateForVersion(ClientChallengeVersion);
		TimeSpan left = end - DateTime.UtcNow;
		if (left.TotalSeconds <= 0)
		{
			return L.Get("Ended");
		}
		if (left.TotalHours > 24)
		{
			return left.Days == 1 ? L._("1 day") : left.Days + L._(" days");
		}
		return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)left.TotalHours, left.Minutes, left.Seconds);
	}
	#endregion

	#region Server
	/// <summary>
	/// Reads the player's entry, the time left and the other players from the server.
	/// </summary>
	public IEnumerator UpdateStatus(Action<object> callback)
	{
		object error = null;
		yield return Request<ChallengeStatusResponse>("challenge/status", NewArguments(), (err, response) =>
		{
			error = err;
			if (err == null)
			{
				MergeUserEntry(response.UserEntry);
				utcEndTime = DateTime.UtcNow.AddSeconds(response.SecondsLeft);
			}
		});
		if (error == null)
		{
			yield return Request<ChallengeGetOtherPlayersResponse>("challenge/getOtherPlayers", NewArguments(), (err, response) =>
			{
				error = err;
				if (err == null)
				{
					otherPlayers = response.Entries;
				}
			});
		}
		if (callback != null)
		{
			callback(error);
		}
	}

	/// <summary>
	/// Sends a completed challenge level. The callback gets the error, if any; the caller keeps a
	/// failed one for a retry.
	/// </summary>
	public IEnumerator SubmitLevelCompleted(int level, bool isRetry, Action<object> callback)
	{
		UserEntry entry = CopyOfUserEntry();
		entry.HighestLevelCompleted = Math.Max(entry.HighestLevelCompleted, level);
		Hashtable args = NewArguments();
		args["level"] = level;
		args["retry"] = isRetry;
		object error = null;
		yield return Submit(entry, args, err => error = err);
		if (callback != null)
		{
			callback(error);
		}
	}

	public IEnumerator SubmitChestOpened(int rank, Action<object> callback)
	{
		UserEntry entry = CopyOfUserEntry();
		entry.HighestChestOpened = Math.Max(entry.HighestChestOpened, rank);
		Hashtable args = NewArguments();
		args["chest"] = rank;
		object error = null;
		yield return Submit(entry, args, err => error = err);
		if (callback != null)
		{
			callback(error);
		}
	}

	/// <summary>
	/// Sends the player's entry with its new progress; the cached entry takes it only once the
	/// server has it.
	/// </summary>
	private IEnumerator Submit(UserEntry entry, Hashtable args, Action<object> callback)
	{
		args["userEntry"] = JsonSerializer.ObjectToHashtable(entry);
		object error = null;
		yield return Request<ChallengeSubmitResponse>("challenge/submit", args, (err, response) =>
		{
			error = err;
			if (err == null && !response.Submitted)
			{
				error = "Not submitted";
			}
		});
		if (error == null)
		{
			MergeUserEntry(entry);
		}
		callback(error);
	}

	private UserEntry CopyOfUserEntry()
	{
		UserEntry current = State.UserEntry;
		return new UserEntry
		{
			ChallengeId = current.ChallengeId,
			ChallengeEntryId = current.ChallengeEntryId,
			PeriodId = current.PeriodId,
			HighestLevelCompleted = current.HighestLevelCompleted,
			HighestChestOpened = current.HighestChestOpened
		};
	}

	private Hashtable NewArguments()
	{
		Hashtable args = new Hashtable();
		args["version"] = ClientChallengeVersion;
		args["challengeId"] = State.UserEntry.ChallengeId;
		args["challengeEntryId"] = State.UserEntry.ChallengeEntryId;
		return args;
	}

	/// <summary>
	/// Progress only grows: the server's entry raises what is cached, never lowers it.
	/// </summary>
	private void MergeUserEntry(UserEntry entry)
	{
		if (entry == null)
		{
			return;
		}
		State.UserEntry.ChallengeId = entry.ChallengeId;
		State.UserEntry.ChallengeEntryId = entry.ChallengeEntryId;
		State.UserEntry.HighestLevelCompleted = Math.Max(State.UserEntry.HighestLevelCompleted, entry.HighestLevelCompleted);
		State.UserEntry.HighestChestOpened = Math.Max(State.UserEntry.HighestChestOpened, entry.HighestChestOpened);
		SocialChallengeMetaData metaData = ManagerRepository.Get<SocialChallengeMetaData>();
		if (metaData != null)
		{
			metaData.PeriodId = entry.PeriodId;
		}
		Save();
	}

	private IEnumerator Request<T>(string method, Hashtable args, Action<object, T> callback) where T : Cloud.Response, new()
	{
		yield return cloudClient.Cloud.Request<T>(method, args, callback);
	}
	#endregion

	/// <summary>
	/// The player's entry in a challenge as the server keeps it.
	/// </summary>
	public class UserEntry
	{
		public UserEntry()
		{
			HighestLevelCompleted = -1;
			PeriodId = -1;
		}

		[JsonSerializable("challengeId")]
		public int ChallengeId { get; set; }

		[JsonSerializable("challengeEntryId")]
		public int ChallengeEntryId { get; set; }

		[JsonSerializable("periodId")]
		public int PeriodId { get; set; }

		[JsonSerializable("highestLevelCompleted")]
		public int HighestLevelCompleted { get; set; }

		[JsonSerializable("highestChestOpened")]
		public int HighestChestOpened { get; set; }
	}

	/// <summary>
	/// Another player in the same challenge.
	/// </summary>
	public class OtherPlayerEntry
	{
		[JsonSerializable("userId")]
		public string UserId { get; set; }

		[JsonSerializable("challengeEntryId")]
		public int ChallengeEntryId { get; set; }

		[JsonSerializable("highestLevelCompleted")]
		public int HighestLevelCompleted { get; set; }
	}

	/// <summary>
	/// The cached entry and a completion still to be sent; saved in the prefs.
	/// </summary>
	public class ChallengeState
	{
		public ChallengeState()
		{
			UserEntry = new UserEntry();
			UnsubmittedLevelCompleted = -1;
			UnsubmittedChallengeVersion = -1;
		}

		[JsonSerializable("ue")]
		public UserEntry UserEntry { get; set; }

		[JsonSerializable("ulc")]
		public int UnsubmittedLevelCompleted { get; set; }

		[JsonSerializable("ucv")]
		public int UnsubmittedChallengeVersion { get; set; }
	}
}
