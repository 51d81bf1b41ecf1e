using System;
using System.Collections.Generic;
using VelviNia.FeatureManager;
using VelviNia.FeatureManager.DataClasses;
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// The level being played: moves, points, stars, goal progress, colours, presents, boosters and
/// continues. It listens to the game events of the board and decides when the goal is achieved
/// (GoalAchieved) or the level is lost (LevelFailed with the reason as context), once the board
/// has settled after a move (BoardUpdated).
/// </summary>
public class LevelSession
{
	public enum SessionState
	{
		InActive,
		Initiating,
		Playing,
		NoMoreMoves,
		NoMovesAvailable,
		BombsTimedOut,
		Completed,
		Failed
	}

	public class SessionID
	{
		public string Id;

		public override string ToString()
		{
			return Id;
		}
	}

	/// <summary>
	/// Chance that a new normal piece is a present, while presents are left for this level.
	/// </summary>
	private const float PresentChancePerPiece = 0.05f;

	private readonly GameEventManager gameEventManager;

	private int goalAmount;
	private int goalProgress;
	private float secondsLeft;
	private float secondsPlayed;
	private int movesLeftBeforeAftermath;
	private int presentsLeftToSpawn;
	private bool droppedFlowerThisTurn;
	private bool goalAchievedSent;
	private bool failureSent;
	private readonly List<PieceColor> sessionColors = new List<PieceColor>();
	private readonly Dictionary<PieceColor, int> collectRemaining = new Dictionary<PieceColor, int>();
	private readonly List<StartBoosterType> boostersUsed = new List<StartBoosterType>();
	private readonly Dictionary<string, int> continuousFails = new Dictionary<string, int>();

	public int continuesUsed;
	public int continuesSpecialUsed;
	public bool isMultipleStageLevel;

	public LevelSession(GameEventManager gameEventManager)
	{
		this.gameEventManager = gameEventManager;
		gameEventManager.OnGameEvent += HandleGameEvent;
		State = SessionState.InActive;
		StartingBoosters = new List<StartBoosterType>();
		FeaturesRelatedToSession = new List<ActivatedFeatureInstanceData>();
	}

	public SessionState State { get; private set; }
	public Level Level { get; private set; }
	public LevelProxy LevelProxy { get; private set; }
	public int LevelId { get; private set; }
	public GameFlow.LevelType LevelType { get; private set; }
	public SessionID SessionId { get; private set; }
	public List<StartBoosterType> StartingBoosters { get; private set; }
	public List<ActivatedFeatureInstanceData> FeaturesRelatedToSession { get; private set; }

	public bool IsGateLevel
	{
		get { return LevelType == GameFlow.LevelType.Gate; }
	}

	public int Points { get; private set; }
	public int MovesLeft { get; private set; }
	public int MovesUsed { get; private set; }
	public int PresentsCollectedInSession { get; private set; }
	public int InGameBoostersUsed { get; set; }
	public int FreeBeeVideosWatched { get; private set; }
	public bool PaidForFreeGoodie { get; private set; }
	public StartBoosterType LastFreeBoostType { get; private set; }

	public bool HasUsedAnyMoves
	{
		get { return MovesUsed > 0; }
	}

	public float SecondsLeft
	{
		get { return Level != null && Level.limitType == LimitType.Time ? Mathf.Max(0f, secondsLeft) : 0f; }
	}

	/// <summary>
	/// Moves added by extra-moves boosters used during play (five each), not counting those chosen
	/// before the level.
	/// </summary>
	public int InGameBoostersExtraMovesAdded
	{
		get
		{
			int inGame = GetTimesBoosterWasUsed(StartBoosterType.ExtraMoves) - StartingBoosters.FindAll(b => b == StartBoosterType.ExtraMoves).Count;
			return Mathf.Max(0, inGame) * GameConstants.NUM_MOVES_IN_EXTRA_MOVES_BOOSTER;
		}
	}

	private bool IsHard
	{
		get { return LevelProxy.IsValid && LevelProxy.LevelDifficulty == LevelDifficulty.Hard; }
	}

	// session start and end

	public SessionID CreateSessionID()
	{
		return new SessionID { Id = Guid.NewGuid().ToString("N") };
	}

	/// <summary>
	/// Resets everything for the level in data. The board sets the state to Playing once it is
	/// built.
	/// </summary>
	public void StartNewGame(GameFlow.LevelFlowParameters data, List<StartBoosterType> boosters, SessionID sessionId)
	{
		LevelProxy = data.levelProxy;
		Level = data.levelProxy.LevelAsset as Level;
		if (Level == null)
		{
			throw new ArgumentException("The level to play is not a Level.");
		}
		LevelId = data.levelIndex;
		LevelType = data.levelType;
		SessionId = sessionId;
		StartingBoosters = boosters != null ? new List<StartBoosterType>(boosters) : new List<StartBoosterType>();
		FeaturesRelatedToSession = new List<ActivatedFeatureInstanceData>();

		Points = 0;
		MovesUsed = 0;
		MovesLeft = IsHard ? Level.MovesAvailableHardMode : Level.MovesAvailable;
		secondsLeft = Level.limitType == LimitType.Time ? Level.limit : 0f;
		secondsPlayed = 0f;
		movesLeftBeforeAftermath = 0;
		goalProgress = 0;
		goalAchievedSent = false;
		failureSent = false;
		droppedFlowerThisTurn = false;
		continuesUsed = 0;
		continuesSpecialUsed = 0;
		InGameBoostersUsed = 0;
		FreeBeeVideosWatched = 0;
		PaidForFreeGoodie = false;
		LastFreeBoostType = StartBoosterType.None;
		PresentsCollectedInSession = 0;
		boostersUsed.Clear();

		sessionColors.Clear();
		foreach (int c in Level.enabledColours)
		{
			sessionColors.Add((PieceColor)c);
		}
		if (sessionColors.Count == 0)
		{
			sessionColors.Add(PieceColor.Red);
		}

		collectRemaining.Clear();
		goalAmount = ComputeGoalAmount();
		presentsLeftToSpawn = ComputePresentsForLevel();

		SetState(SessionState.Initiating);
	}

	/// <summary>
	/// Ends the session with the level's result; losses count towards the fails in a row for the
	/// level and a win clears them.
	/// </summary>
	public void End(GameView.GameResult.ResultType result)
	{
		string key = LevelKey;
		if (result == GameView.GameResult.ResultType.Lost)
		{
			int fails;
			continuousFails.TryGetValue(key, out fails);
			continuousFails[key] = fails + 1;
			SetState(SessionState.Failed);
		}
		else if (result == GameView.GameResult.ResultType.Won)
		{
			continuousFails.Remove(key);
			SetState(SessionState.Completed);
		}
	}

	public int GetContinuousFailsForThisLevel()
	{
		int fails;
		continuousFails.TryGetValue(LevelKey, out fails);
		return fails;
	}

	private string LevelKey
	{
		get { return LevelType + ":" + (LevelProxy.IsValid ? LevelProxy.GetAnalyticsDescriptor(LevelType) : LevelId.ToString()); }
	}

	public void SetState(SessionState state)
	{
		State = state;
	}

	// moves and time

	public void UseMove()
	{
		MovesUsed++;
		if (MovesLeft > 0)
		{
			MovesLeft--;
		}
		droppedFlowerThisTurn = false;
		// Once the goal is achieved the aftermath spends the moves left: they are not the player's moves.
		if (!goalAchievedSent)
		{
			gameEventManager.Emit(GameEventType.MoveMade, this, MovesLeft);
		}
	}

	public void AddExtraMoves(int moves)
	{
		MovesLeft += moves;
	}

	public void SetMovesLeftBeforeAftermath()
	{
		movesLeftBeforeAftermath = MovesLeft;
	}

	/// <summary>
	/// Called every frame of play: counts the time played and, on timed levels, the time left.
	/// </summary>
	public void UpdateTimer()
	{
		if (State != SessionState.Playing)
		{
			return;
		}
		secondsPlayed += Time.deltaTime;
		if (Level.limitType == LimitType.Time && !goalAchievedSent)
		{
			secondsLeft -= Time.deltaTime;
			if (secondsLeft <= 0f && (GameBoard.Instance == null || !GameBoard.Instance.IsResolving))
			{
				Fail(SessionState.NoMoreMoves);
			}
		}
	}

	/// <summary>
	/// Whole seconds of play in this session.
	/// </summary>
	public int GetSecondsPlayed()
	{
		return Mathf.FloorToInt(secondsPlayed);
	}

	/// <summary>
	/// A continue puts the level back into play; the moves come with the continue booster.
	/// </summary>
	public void UseContinue(bool special)
	{
		if (special)
		{
			continuesSpecialUsed++;
		}
		else
		{
			continuesUsed++;
		}
		failureSent = false;
		if (Level.limitType == LimitType.Time && secondsLeft <= 0f)
		{
			secondsLeft = GameConstants.NUM_SECONDS_IN_CONTINUE;
		}
		SetState(SessionState.Playing);
	}

	// goal

	public int GoalAmount
	{
		get { return goalAmount; }
	}

	public int GoalProgress
	{
		get
		{
			if (Level != null && (Level.goalType == GoalType.Points || Level.goalType == GoalType.MaximizeScore))
			{
				return Points;
			}
			return goalProgress;
		}
	}

	public float GoalProgressFraction()
	{
		return goalAmount > 0 ? Mathf.Clamp01((float)GoalProgress / goalAmount) : 0f;
	}

	/// <summary>
	/// Score goals are met when the moves run out with the score reached; other goals as soon as
	/// the progress reaches the amount.
	/// </summary>
	public bool HasReachedGoal
	{
		get
		{
			if (Level == null)
			{
				return false;
			}
			if (Level.goalType == GoalType.MaximizeScore)
			{
				return MovesLeft <= 0 && Points >= goalAmount;
			}
			return goalAmount > 0 && GoalProgress >= goalAmount;
		}
	}

	public int StarsAchieved
	{
		get
		{
			if (Level == null || Level.starThresholds == null)
			{
				return 0;
			}
			int extra = (IsHard && Level.goalType == GoalType.Points) ? Level.hardLevelParameters.goalAmountToAd : 0;
			int stars = 0;
			for (int i = 0; i < Level.starThresholds.Length; i++)
			{
				if (Points >= Level.starThresholds[i] + extra)
				{
					stars = i + 1;
				}
			}
			return HasReachedGoal ? Mathf.Max(1, stars) : stars;
		}
	}

	/// <summary>
	/// Pieces of the colour still to collect on a CollectPieces level.
	/// </summary>
	public int GetCollectRemaining(PieceColor color)
	{
		int remaining;
		return collectRemaining.TryGetValue(color, out remaining) ? remaining : 0;
	}

	private int ComputeGoalAmount()
	{
		switch (Level.goalType)
		{
			case GoalType.CollectPieces:
				int sum = 0;
				for (int i = 0; i < Level.enabledColours.Count; i++)
				{
					int levelColour = Level.enabledColours[i];
					int amount = levelColour < Level.amountPerColor.Count ? Level.amountPerColor[levelColour] : 0;
					if (amount > 0)
					{
						collectRemaining[GetPieceColor(i)] = amount;
						sum += amount;
					}
				}
				return sum;
			default:
				return IsHard ? Level.GoalAmountHardMode : Level.goalAmount;
		}
	}

	private void AddGoalProgress(GoalType goal)
	{
		if (Level.goalType == goal)
		{
			goalProgress++;
		}
	}

	// colours, drops and presents

	/// <summary>
	/// The colour the session uses for the level's i-th enabled colour.
	/// </summary>
	public PieceColor GetPieceColor(int i)
	{
		if (i < 0 || i >= sessionColors.Count)
		{
			return PieceColor.Unknown;
		}
		return sessionColors[i];
	}

	public PieceColor GetRandomColor()
	{
		if (sessionColors.Count == 0)
		{
			return PieceColor.Red;
		}
		return sessionColors[UnityEngine.Random.Range(0, sessionColors.Count)];
	}

	/// <summary>
	/// On drop-piece levels, one drop piece a move while fewer are on the board than the level
	/// allows and the goal still needs more.
	/// </summary>
	public bool WantToDropFlowerThisTurn(GameBoard board)
	{
		if (Level == null || Level.goalType != GoalType.CollectDropPieces || droppedFlowerThisTurn || State != SessionState.Playing)
		{
			return false;
		}
		int onBoard = board.GetCellsWithPieceType(PieceType.DropPiece).Count;
		return onBoard < Mathf.Max(1, Level.maxJarsOnBoard) && goalProgress + onBoard < goalAmount;
	}

	public void FlowerDropped()
	{
		droppedFlowerThisTurn = true;
	}

	/// <summary>
	/// True when a new normal piece should be a present instead.
	/// </summary>
	public bool ConsumePresent()
	{
		if (presentsLeftToSpawn <= 0 || State != SessionState.Playing || UnityEngine.Random.value >= PresentChancePerPiece)
		{
			return false;
		}
		presentsLeftToSpawn--;
		return true;
	}

	private int ComputePresentsForLevel()
	{
		if (LevelType != GameFlow.LevelType.Normal || Level.tutorialSteps.Count > 0)
		{
			return 0;
		}
		var config = Synetro.ConfigurationManager.Get<PresentsConfig>();
		if (config == null || LevelProxy.HumanNumber < config.LevelRequired)
		{
			return 0;
		}
		return Mathf.Max(0, config.PresentsPerLevel);
	}

	// boosters

	public void RecordBoosterUsed(StartBoosterType booster)
	{
		boostersUsed.Add(booster);
	}

	public int GetTimesBoosterWasUsed(StartBoosterType booster)
	{
		return boostersUsed.FindAll(b => b == booster).Count;
	}

	/// <summary>
	/// Picks the free helper after a watched (or paid) video: extra moves with the level's chance
	/// on move-limited levels, otherwise a power piece.
	/// </summary>
	public FreeBoostType GetRandomFreeBee(bool paid)
	{
		if (paid)
		{
			PaidForFreeGoodie = true;
		}
		else
		{
			FreeBeeVideosWatched++;
		}
		bool extraMoves = Level.limitType == LimitType.Moves && UnityEngine.Random.value < Level.chanceForExtraMoveFreeBee;
		FreeBoostType type = extraMoves ? FreeBoostType.ExtraMoves : FreeBoostType.PowerPiece;
		LastFreeBoostType = extraMoves ? StartBoosterType.ExtraMoves : StartBoosterType.PowerPieces;
		return type;
	}

	// events

	private void HandleGameEvent(GameEvent e)
	{
		if (Level == null)
		{
			return;
		}
		switch (e.type)
		{
			case GameEventType.Score:
			case GameEventType.Points:
				Points += e.value;
				break;
			case GameEventType.PieceCleared:
				if (e.context is GameBoard.ClearedPieceArgs)
				{
					CountClearedPiece(((GameBoard.ClearedPieceArgs)e.context).piece);
				}
				break;
			case GameEventType.HoneyRemoved:
				AddGoalProgress(GoalType.RemoveWaffles);
				break;
			case GameEventType.RemoveSpider:
			case GameEventType.RemoveGolem:
			case GameEventType.RemoveSlug:
				AddGoalProgress(GoalType.RemoveJumperMonsters);
				break;
			case GameEventType.BusyBeeCascadedFive:
				AddGoalProgress(GoalType.ConnectPowerPieces);
				break;
			case GameEventType.BusyBeeCascadedWithabusyBee:
				AddGoalProgress(GoalType.HitPowerPieceByOtherPowerPiece);
				break;
			case GameEventType.BoardUpdated:
				CheckForEndOfLevel();
				break;
			case GameEventType.GameOver:
				if (e.context is SessionState)
				{
					Fail((SessionState)e.context);
				}
				break;
		}
	}

	private void CountClearedPiece(Piece piece)
	{
		if (piece == null)
		{
			return;
		}
		switch (piece.Type)
		{
			case PieceType.DropPiece:
				AddGoalProgress(GoalType.CollectDropPieces);
				break;
			case PieceType.FrozenPiece:
				AddGoalProgress(GoalType.FreePieces);
				break;
			case PieceType.Present:
				PresentsCollectedInSession++;
				break;
			case PieceType.Normal:
				if (Level.goalType == GoalType.CollectPieces)
				{
					int remaining;
					if (collectRemaining.TryGetValue(piece.PieceColor, out remaining) && remaining > 0)
					{
						collectRemaining[piece.PieceColor] = remaining - 1;
						goalProgress++;
					}
				}
				break;
		}
	}

	/// <summary>
	/// After a move has settled: the goal met sends GoalAchieved once; otherwise no moves left
	/// loses the level.
	/// </summary>
	private void CheckForEndOfLevel()
	{
		if (State != SessionState.Playing || goalAchievedSent || failureSent)
		{
			return;
		}
		if (HasReachedGoal)
		{
			goalAchievedSent = true;
			gameEventManager.Emit(GameEventType.GoalAchieved, this, Points);
			return;
		}
		if (Level.limitType == LimitType.Moves && MovesLeft <= 0)
		{
			gameEventManager.Emit(GameEventType.OutOfMoves);
			Fail(SessionState.NoMoreMoves);
		}
	}

	private void Fail(SessionState reason)
	{
		if (failureSent || goalAchievedSent)
		{
			return;
		}
		failureSent = true;
		SetState(reason);
		gameEventManager.Emit(GameEventType.LevelFailed, reason, LevelProxy.IsValid ? LevelProxy.HumanNumber : LevelId + 1);
	}
}
