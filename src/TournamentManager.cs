using System;
using System.Collections;
using System.Collections.Generic;
using Synetro;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;
using UnityEngine;

/// <summary>
/// The player's side of the tournament: tickets per tier, the tournament lives, the best score and
/// stars of each tournament level, a score still to be sent to the server, and the prizes at the
/// end. The state is kept in the private user settings; the server side is TournamentCloudManager.
/// </summary>
public class TournamentManager
{
	private readonly TournamentCloudManager tournamentCloudManager;

	public TournamentManager(TournamentCloudManager tournamentCloudManager)
	{
		this.tournamentCloudManager = tournamentCloudManager;
		ManagerRepository.Get<GameEventManager>().OnGameEvent += HandleGameEvent;
	}

	/// <summary>
	/// The end of a tournament level: a win keeps its score for the leaderboard, a loss costs a
	/// tournament life.
	/// </summary>
	private void HandleGameEvent(GameEvent e)
	{
		GameView.GameResult result = e.context as GameView.GameResult;
		GameFlow flow = GameFlow.CurrentFlow;
		if (e.type != GameEventType.LevelEnded || result == null || flow == null || flow.Data == null || flow.Data.levelType != GameFlow.LevelType.Tournament)
		{
			return;
		}
		PlayingDotId = flow.Data.levelIndex;
		if (result.GameResultType == GameView.GameResult.ResultType.Won)
		{
			LevelCompleted(flow.Data.levelIndex, result.points, result.stars);
		}
		else if (result.GameResultType == GameView.GameResult.ResultType.Lost)
		{
			UseLife();
		}
	}

	/// <summary>
	/// Set while the player is in the tournament screens or levels, cleared when leaving for the map.
	/// </summary>
	public bool PlayingTournamentLevel { get; set; }

	private int playingDotId;

	/// <summary>
	/// Zero-based dot of the tournament level being played: the running tournament level flow's,
	/// else the last one set.
	/// </summary>
	public int PlayingDotId
	{
		get
		{
			GameFlow flow = GameFlow.CurrentFlow;
			if (flow != null && flow.Data != null && flow.Data.levelType == GameFlow.LevelType.Tournament)
			{
				return flow.Data.levelIndex;
			}
			return playingDotId;
		}
		set { playingDotId = value; }
	}

	private TournamentConfig Config
	{
		get { return ConfigurationManager.Get<TournamentConfig>(); }
	}

	private PersistableState State
	{
		get { return ManagerRepository.Get<UserSettingsManager>().TournamentManagerState; }
	}

	private void Save()
	{
		ManagerRepository.Get<UserSettingsManager>().TournamentManagerState = State;
	}

	#region Tickets
	public int GoldTickets
	{
		get { return State.GoldTickets; }
	}

	public int SilverTickets
	{
		get { return State.SilverTickets; }
	}

	public int BronzeTickets
	{
		get { return State.BronzeTickets; }
	}

	public int GetTickets(TournamentRank rank)
	{
		switch (rank)
		{
		case TournamentRank.Gold:
			return State.GoldTickets;
		case TournamentRank.Silver:
			return State.SilverTickets;
		case TournamentRank.Bronze:
			return State.BronzeTickets;
		default:
			return 0;
		}
	}

	private void SetTickets(TournamentRank rank, int amount)
	{
		amount = Mathf.Max(0, amount);
		switch (rank)
		{
		case TournamentRank.Gold:
			State.GoldTickets = amount;
			break;
		case TournamentRank.Silver:
			State.SilverTickets = amount;
			break;
		case TournamentRank.Bronze:
			State.BronzeTickets = amount;
			break;
		default:
			return;
		}
		Save();
	}

	public void AddTicketsToUser(TournamentRank rank, int amount)
	{
		SetTickets(rank, GetTickets(rank) + amount);
	}

	public void RemoveTicketFromUser(int amount, TournamentRank rank)
	{
		SetTickets(rank, GetTickets(rank) - amount);
	}

	public bool HasTicketsForTournament(int amount, TournamentRank rank)
	{
		return GetTickets(rank) >= amount;
	}
	#endregion

	#region Ranks
	/// <summary>
	/// The tier of the tournament joined, or of the last one joined once it is over. None before the
	/// first join.
	/// </summary>
	public TournamentRank GetCurrentRank()
	{
		if (tournamentCloudManager.TournamentJoined && tournamentCloudManager.TournamentType != TournamentRank.None)
		{
			return tournamentCloudManager.TournamentType;
		}
		return (TournamentRank)State.Rank;
	}

	/// <summary>
	/// A tier opens once the farthest unlocked main level reaches its configured human number.
	/// </summary>
	public bool IsTournamentRankUnlocked(TournamentRank rank)
	{
		if (rank == TournamentRank.None)
		{
			return false;
		}
		return MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber() >= Config.GetLevelNrRequiredForRank(rank);
	}

	public string GetRankAsString(TournamentRank rank)
	{
		switch (rank)
		{
		case TournamentRank.Bronze:
			return L.Get("Bronze");
		case TournamentRank.Silver:
			return L.Get("Silver");
		case TournamentRank.Gold:
			return L.Get("Gold");
		default:
			return string.Empty;
		}
	}

	public string GetRankMedalSpriteName(TournamentRank rank)
	{
		return "Medal" + rank;
	}
	#endregion

	#region Joinable notification
	public bool UserWillBeNotifiedWhenTournamentIsJoinable
	{
		get { return State.NotifyWhenJoinable; }
	}

	public void NotifyUserWhenTournamentIsJoinable()
	{
		State.NotifyWhenJoinable = true;
		Save();
	}
	#endregion

	#region Lives
	/// <summary>
	/// Tournament lives, refilled one every LifeRegenerationTimeInSeconds up to
	/// LifeRegenerationMaxCount. A new state (-1) counts as full.
	/// </summary>
	public int GetNumberOfLives()
	{
		RegenerateLives();
		return State.Lives;
	}

	public void SetLives(int lives)
	{
		State.Lives = Mathf.Max(0, lives);
		State.LifeRegenerationStartTicks = DateTime.UtcNow.Ticks;
		Save();
	}

	public void UseLife()
	{
		int lives = GetNumberOfLives();
		if (lives <= 0)
		{
			return;
		}
		// The refill clock starts when the first life of a full set is used.
		if (lives >= Config.LifeRegenerationMaxCount)
		{
			State.LifeRegenerationStartTicks = DateTime.UtcNow.Ticks;
		}
		State.Lives = lives - 1;
		Save();
	}

	private void RegenerateLives()
	{
		int max = Config.LifeRegenerationMaxCount;
		if (State.Lives < 0)
		{
			State.Lives = max;
		}
		if (State.Lives >= max || Config.LifeRegenerationTimeInSeconds <= 0)
		{
			return;
		}
		long period = TimeSpan.TicksPerSecond * Config.LifeRegenerationTimeInSeconds;
		long elapsed = DateTime.UtcNow.Ticks - State.LifeRegenerationStartTicks;
		if (elapsed < period)
		{
			return;
		}
		long regenerated = elapsed / period;
		State.Lives = (int)Math.Min(max, State.Lives + regenerated);
		State.LifeRegenerationStartTicks += regenerated * period;
		Save();
	}
	#endregion

	#region Levels
	/// <summary>
	/// The levels of the tournament map ("Tournament"), each with its own leaderboard.
	/// </summary>
	private int NumberOfLevels
	{
		get { return Mathf.Max(1, ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<TournamentLevelDatabase>((MapIdentifier)"Tournament").NumberOfAvailableLevels); }
	}

	/// <summary>
	/// The first level without a score, or the last level once all are played; -1 outside a running
	/// tournament.
	/// </summary>
	public int GetHighestUnlockedLevel()
	{
		if (!tournamentCloudManager.TournamentJoined)
		{
			return -1;
		}
		CheckTournamentChanged();
		for (int i = 0; i < NumberOfLevels; i++)
		{
			if (GetScoreForDot(i) <= 0)
			{
				return i;
			}
		}
		return NumberOfLevels - 1;
	}

	public bool IsLevelUnlocked(int dotId)
	{
		return dotId >= 0 && dotId <= GetHighestUnlockedLevel();
	}

	public int GetScoreForDot(int dotId)
	{
		int score;
		return State.LevelScores.TryGetValue(dotId.ToString(), out score) ? score : 0;
	}

	public int GetStarsForDot(int dotId)
	{
		int stars;
		return State.LevelStars.TryGetValue(dotId.ToString(), out stars) ? stars : 0;
	}

	/// <summary>
	/// Every level of the joined tournament has a score.
	/// </summary>
	public bool UserCompletedTournament
	{
		get
		{
			if (!tournamentCloudManager.TournamentJoined)
			{
				return false;
			}
			CheckTournamentChanged();
			for (int i = 0; i < NumberOfLevels; i++)
			{
				if (GetScoreForDot(i) <= 0)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Keeps the best score and stars of a won tournament level and marks the score for sending;
	/// the tournament screen sends it (TournamentSubmitScoreView) when it opens.
	/// </summary>
	public void LevelCompleted(int dotId, int score, int stars)
	{
		CheckTournamentChanged();
		string key = dotId.ToString();
		if (score > GetScoreForDot(dotId))
		{
			State.LevelScores[key] = score;
		}
		if (stars > GetStarsForDot(dotId))
		{
			State.LevelStars[key] = stars;
		}
		UnsubmittedScore unsubmitted = PersistedUnsubmittedScore;
		if (unsubmitted == null || unsubmitted.DotId != dotId || unsubmitted.Score < score)
		{
			State.UnsubmittedDotId = dotId;
			State.UnsubmittedScore = score;
			State.UnsubmittedStars = stars;
		}
		Save();
	}

	/// <summary>
	/// A won level's score that has not reached the server yet; null when there is none.
	/// </summary>
	public UnsubmittedScore PersistedUnsubmittedScore
	{
		get
		{
			if (State.UnsubmittedDotId < 0)
			{
				return null;
			}
			return new UnsubmittedScore { DotId = State.UnsubmittedDotId, Score = State.UnsubmittedScore, Stars = State.UnsubmittedStars };
		}
	}

	/// <summary>
	/// Sends the persisted score; on success it is cleared, on error it stays for a retry.
	/// </summary>
	public IEnumerator SubmitPersistedScore(Action<object> callback)
	{
		UnsubmittedScore unsubmitted = PersistedUnsubmittedScore;
		object error = null;
		if (unsubmitted != null)
		{
			yield return tournamentCloudManager.SubmitScore(unsubmitted.DotId, unsubmitted.Score, unsubmitted.Stars, err => error = err);
			if (error == null)
			{
				ClearUnsubmittedScore();
			}
		}
		if (callback != null)
		{
			callback(error);
		}
	}

	private void ClearUnsubmittedScore()
	{
		State.UnsubmittedDotId = -1;
		State.UnsubmittedScore = 0;
		State.UnsubmittedStars = 0;
		Save();
	}

	/// <summary>
	/// Level scores belong to one tournament: joining another one starts them afresh.
	/// </summary>
	private void CheckTournamentChanged()
	{
		if (!tournamentCloudManager.TournamentJoined || tournamentCloudManager.TournamentId == State.TournamentId)
		{
			return;
		}
		State.TournamentId = tournamentCloudManager.TournamentId;
		State.Rank = (int)tournamentCloudManager.TournamentType;
		State.LevelScores.Clear();
		State.LevelStars.Clear();
		State.UnsubmittedDotId = -1;
		Save();
	}
	#endregion

	public string GetTimeRemainingForTournamentAsString()
	{
		if (!tournamentCloudManager.TournamentJoined)
		{
			return string.Empty;
		}
		TimeSpan left = tournamentCloudManager.TournamentUtcEndTime - DateTime.UtcNow;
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

	/// <summary>
	/// Closes the ended tournament: with giveRewards the server is told the result was presented
	/// and, the first time only, the prize of the player's placement in the tier is granted and
	/// celebrated. The level scores are cleared and the server state is read afresh.
	/// </summary>
	public IEnumerator EndTournament(bool giveRewards)
	{
		TournamentRank rank = GetCurrentRank();
		State.Rank = (int)rank;
		int placement = tournamentCloudManager.GetMyPlacement();
		List<ItemAmount> prize = null;

		if (giveRewards)
		{
			TournamentCloudManager.PresentResult presentResult = TournamentCloudManager.PresentResult.Failed;
			yield return tournamentCloudManager.PresentTournamentResult((err, result) => presentResult = result);

			if (presentResult == TournamentCloudManager.PresentResult.Presented)
			{
				prize = GetPrize(rank, placement);
				string rewards = string.Empty;
				if (prize != null)
				{
					SingletonAsset<ItemDatabase>.Instance.GiveItems(prize, "Tournament|Prize");
					foreach (ItemAmount item in prize)
					{
						rewards += item.ItemId + ":" + item.Amount + ",";
					}
				}
				Analytics.Instance.LogTournamentCompleted(rank, placement, rewards);
			}
		}

		// The tournament is closed before the celebration, so the state is right however it ends.
		State.LevelScores.Clear();
		State.LevelStars.Clear();
		State.UnsubmittedDotId = -1;
		State.TournamentId = -1;
		Save();

		tournamentCloudManager.Reset();
		yield return tournamentCloudManager.UpdateStatus(null);

		if (prize != null && prize.Count > 0)
		{
			CelebrationManager celebrationManager = ManagerRepository.Get<CelebrationManager>();
			celebrationManager.AddMultipleRewardsForCelebration(prize);
			yield return celebrationManager.ShowCelebrationViewCr(RewardType.TournamentEnded, false, placement);
		}
	}

	/// <summary>
	/// The items of the tier's prize that covers the placement; null without a placement or prize.
	/// </summary>
	public List<ItemAmount> GetPrize(TournamentRank rank, int placement)
	{
		TournamentRankConfig rankConfig = Config.GetRankConfig(rank);
		if (placement <= 0 || rankConfig == null || rankConfig.Prizes == null)
		{
			return null;
		}
		TournamentPrizeConfig prize = rankConfig.Prizes.Find(p => p.IncludesPlacement(placement));
		return prize != null ? prize.Items : null;
	}

	public class UnsubmittedScore
	{
		public int DotId;
		public int Score;
		public int Stars;
	}

	/// <summary>
	/// Saved tournament state; the short JSON keys are the stored names.
	/// </summary>
	public class PersistableState
	{
		public PersistableState()
		{
			Lives = -1;
			// A player new to tournaments starts at Bronze, the tier the select view starts on.
			Rank = (int)TournamentRank.Bronze;
			TournamentId = -1;
			UnsubmittedDotId = -1;
			LevelScores = new Dictionary<string, int>();
			LevelStars = new Dictionary<string, int>();
		}

		[JsonSerializable("gt")]
		public int GoldTickets { get; set; }
		[JsonSerializable("st")]
		public int SilverTickets { get; set; }
		[JsonSerializable("bt")]
		public int BronzeTickets { get; set; }
		[JsonSerializable("l")]
		public int Lives { get; set; }
		[JsonSerializable("lrs")]
		public long LifeRegenerationStartTicks { get; set; }
		[JsonSerializable("r")]
		public int Rank { get; set; }
		[JsonSerializable("tid")]
		public int TournamentId { get; set; }
		[JsonSerializable("ls", typeof(int))]
		public Dictionary<string, int> LevelScores { get; set; }
		[JsonSerializable("lst", typeof(int))]
		public Dictionary<string, int> LevelStars { get; set; }
		[JsonSerializable("ud")]
		public int UnsubmittedDotId { get; set; }
		[JsonSerializable("us")]
		public int UnsubmittedScore { get; set; }
		[JsonSerializable("ust")]
		public int UnsubmittedStars { get; set; }
		[JsonSerializable("nj")]
		public bool NotifyWhenJoinable { get; set; }

		/// <summary>
		/// Tickets follow what the other copy gained or spent since otherOld; without otherOld the
		/// larger count is kept. Scores of the same tournament keep the best; the rest stays local.
		/// </summary>
		public void MergeOtherIntoThis(PersistableState other, PersistableState otherOld)
		{
			if (other == null)
			{
				return;
			}
			GoldTickets = MergeCount(GoldTickets, other.GoldTickets, otherOld == null ? (int?)null : otherOld.GoldTickets);
			SilverTickets = MergeCount(SilverTickets, other.SilverTickets, otherOld == null ? (int?)null : otherOld.SilverTickets);
			BronzeTickets = MergeCount(BronzeTickets, other.BronzeTickets, otherOld == null ? (int?)null : otherOld.BronzeTickets);

			if (other.TournamentId == TournamentId && other.TournamentId >= 0)
			{
				MergeBest(LevelScores, other.LevelScores);
				MergeBest(LevelStars, other.LevelStars);
			}
			else if (TournamentId < 0 && other.TournamentId >= 0)
			{
				TournamentId = other.TournamentId;
				Rank = other.Rank;
				LevelScores = new Dictionary<string, int>(other.LevelScores);
				LevelStars = new Dictionary<string, int>(other.LevelStars);
			}
			NotifyWhenJoinable = NotifyWhenJoinable || other.NotifyWhenJoinable;
		}

		private static int MergeCount(int local, int other, int? otherOld)
		{
			if (otherOld.HasValue)
			{
				return Math.Max(0, local + other - otherOld.Value);
			}
			return Math.Max(local, other);
		}

		private static void MergeBest(Dictionary<string, int> local, Dictionary<string, int> other)
		{
			foreach (KeyValuePair<string, int> entry in other)
			{
				int value;
				if (!local.TryGetValue(entry.Key, out value) || value < entry.Value)
				{
					local[entry.Key] = entry.Value;
				}
			}
		}

		/// <summary>
		/// A field added to the state must also be compared here.
		/// </summary>
		public bool DataEqual(PersistableState other)
		{
			if (other == null) return false;
			if (GoldTickets != other.GoldTickets) return false;
			if (SilverTickets != other.SilverTickets) return false;
			if (BronzeTickets != other.BronzeTickets) return false;
			if (Lives != other.Lives) return false;
			if (LifeRegenerationStartTicks != other.LifeRegenerationStartTicks) return false;
			if (Rank != other.Rank) return false;
			if (TournamentId != other.TournamentId) return false;
			if (UnsubmittedDotId != other.UnsubmittedDotId) return false;
			if (UnsubmittedScore != other.UnsubmittedScore) return false;
			if (UnsubmittedStars != other.UnsubmittedStars) return false;
			if (NotifyWhenJoinable != other.NotifyWhenJoinable) return false;
			return DictionaryEqual(LevelScores, other.LevelScores) && DictionaryEqual(LevelStars, other.LevelStars);
		}

		private static bool DictionaryEqual(Dictionary<string, int> a, Dictionary<string, int> b)
		{
			if (a.Count != b.Count) return false;
			foreach (KeyValuePair<string, int> entry in a)
			{
				int value;
				if (!b.TryGetValue(entry.Key, out value) || value != entry.Value) return false;
			}
			return true;
		}
	}
}
