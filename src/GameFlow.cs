using System;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;

/// <summary>
/// Plays one level from start to finish: the level start view (unless skipped, as on the very
/// first play), the level itself in GameView, then the result view, the lives and the saved
/// result, and the way back to the map the level came from. Challenge flows override StartFlow and
/// DoGameFlow.
/// </summary>
public class GameFlow
{
	public enum LevelType
	{
		Normal,
		Gate,
		DailyQuest,
		Tournament,
		Challenge,
		OneLifeChallenge,
		MasteryChallenge,
		TreasureHunt
	}

	/// <summary>
	/// Everything the views of the flow need to know about the level; the level start view adds the
	/// boosters the player picks.
	/// </summary>
	public class LevelFlowParameters
	{
		public LevelProxy levelProxy;
		public int levelIndex;
		public LevelType levelType = LevelType.Normal;
		public string titleText = string.Empty;
		public string subtitleText = string.Empty;
		public int numberOfStars;
		public int previousPoints;
		public int points;
		public List<StartBoosterType> boosters = new List<StartBoosterType>();
		public bool skipLevelStartupView;
		public bool showLevelAftermath = true;
	}

	/// <summary>
	/// Parameters of a main-map level.
	/// </summary>
	public class NormalGameFlowData : LevelFlowParameters
	{
	}

	/// <summary>
	/// Flow classes for level types with their own flow; looked up by name so this class does not
	/// depend on them.
	/// </summary>
	private static readonly Dictionary<LevelType, string> flowClassNames = new Dictionary<LevelType, string>
	{
		{ LevelType.Challenge, "ChallengeLevelGameFlow" },
		{ LevelType.MasteryChallenge, "MasteryChallengeGameFlow" }
	};

	public static GameFlow CurrentFlow { get; private set; }

	protected LevelFlowParameters data;
	protected LevelProxy levelProxy;

	private readonly Fiber flowFiber = new Fiber();
	private Action onFlowEndCallback;

	public LevelFlowParameters Data
	{
		get { return data; }
	}

	/// <summary>
	/// Starts the flow that fits the level type and returns it.
	/// </summary>
	public static GameFlow StartNewGameFlow(LevelFlowParameters parameters, Action onFlowEndCallback = null)
	{
		GameFlow flow = null;
		string className;
		if (flowClassNames.TryGetValue(parameters.levelType, out className))
		{
			Type flowType = typeof(GameFlow).Assembly.GetType(className);
			if (flowType != null && typeof(GameFlow).IsAssignableFrom(flowType))
			{
				flow = (GameFlow)Activator.CreateInstance(flowType);
			}
		}
		if (flow == null)
		{
			flow = new GameFlow();
		}
		flow.StartFlow(parameters, onFlowEndCallback);
		return flow;
	}

	public virtual void StartFlow(LevelFlowParameters data, Action onFlowEndCallback = null)
	{
		this.data = data;
		if (!levelProxy.IsValid)
		{
			levelProxy = data.levelProxy;
		}
		if (data.boosters == null)
		{
			data.boosters = new List<StartBoosterType>();
		}
		this.onFlowEndCallback = onFlowEndCallback;
		if (CurrentFlow != null && CurrentFlow != this)
		{
			CurrentFlow.flowFiber.Terminate();
		}
		CurrentFlow = this;
		flowFiber.Start(RunFlow());
	}

	private IEnumerator RunFlow()
	{
		yield return DoGameFlow();
		if (CurrentFlow == this)
		{
			CurrentFlow = null;
		}
		if (onFlowEndCallback != null)
		{
			onFlowEndCallback();
		}
	}

	/// <summary>
	/// The flow of a main-map, gate, daily quest, tournament or treasure hunt level.
	/// </summary>
	protected virtual IEnumerator DoGameFlow()
	{
		if (!data.skipLevelStartupView)
		{
			UIViewManager.UIViewState levelStartView = UIViewManager.Instance.ShowView<LevelStartView>(data);
			yield return levelStartView.WaitForClose();
			// The start view closes with 1 for play and 0 when dismissed; dismissing stays on the map.
			if (levelStartView.ClosingResult == null || Convert.ToInt32(levelStartView.ClosingResult) != 1)
			{
				yield break;
			}
		}

		GameView.GameResult gameResult = new GameView.GameResult();
		yield return WaitForLevelPlayed(result => { gameResult = result; });

		MapViewBase.MapViewInitData initData;
		if (gameResult.GameResultType == GameView.GameResult.ResultType.Won)
		{
			initData = HandleWin(gameResult);
			if (!ManagerRepository.Get<FirstTimeUserExperienceManager>().IsRunning)
			{
				data.points = gameResult.points;
				data.numberOfStars = gameResult.stars;
				UIViewManager.UIViewState resultView = UIViewManager.Instance.ShowView<LevelResultView>(data);
				yield return resultView.WaitForClose();
				// A reward entry (the hunt's chest) is opened at once: it is no level to start.
				if ((initData.levelToFocus.IsValid && initData.levelToFocus.LevelAsset is RewardLevelAsset || resultView.ClosingResult is LevelResultView.LevelResultAction && (LevelResultView.LevelResultAction)resultView.ClosingResult == LevelResultView.LevelResultAction.PlayNext) && initData.levelToFocus.IsValid)
				{
					initData.levelToShowAtStartup = initData.levelToFocus;
				}
			}
		}
		else if (gameResult.GameResultType == GameView.GameResult.ResultType.Lost)
		{
			// A lost level costs a life before the fail view is shown; tournament levels use the
			// tournament's own lives (TournamentManager).
			if (data.levelType != LevelType.Tournament)
			{
				ManagerRepository.Get<LivesManager>().UseLife();
			}
			EmitLevelEnded(gameResult);
			initData = new MapViewBase.MapViewInitData(LevelProxy.Invalid, data.levelProxy, data.levelType.ToString(), false);
			UIViewManager.UIViewState failedView = UIViewManager.Instance.ShowView<LevelFailedView>(data);
			yield return failedView.WaitForClose();
			if (failedView.ClosingResult is LevelFailedView.LevelResultAction && (LevelFailedView.LevelResultAction)failedView.ClosingResult == LevelFailedView.LevelResultAction.Replay)
			{
				initData.levelToShowAtStartup = data.levelProxy;
			}
		}
		else
		{
			// Quitting costs a life only when a move was made.
			if (gameResult.anyMoveMade && data.levelType != LevelType.Tournament)
			{
				ManagerRepository.Get<LivesManager>().UseLife();
			}
			EmitLevelEnded(gameResult);
			initData = new MapViewBase.MapViewInitData(LevelProxy.Invalid, data.levelProxy, data.levelType.ToString(), false);
		}

		ReturnToMap(initData);
	}

	/// <summary>
	/// Shows the level and waits until it closes, handing its result to onResult. The session is
	/// started here, so GameView and its background find the level in it.
	/// </summary>
	protected IEnumerator WaitForLevelPlayed(Action<GameView.GameResult> onResult)
	{
		LevelSession session = ManagerRepository.Get<LevelSession>();
		session.StartNewGame(data, data.boosters, session.CreateSessionID());
		Analytics.Instance.LogLevelSessionCreated(session.SessionId);
		Analytics.Instance.LogLevelStarted(session);
		ManagerRepository.Get<GameEventManager>().Emit(GameEventType.LevelStarted, data, data.levelProxy.IsValid ? data.levelProxy.HumanNumber : data.levelIndex + 1);

		yield return TransitionAnimation.AnimateIn();
		UIViewManager.Instance.CloseAll(new UIView[0]);
		UIViewManager.UIViewState gameViewState = UIViewManager.Instance.ShowView<GameView>(data);
		while (gameViewState.View == null)
		{
			yield return null;
		}
		((GameView)gameViewState.View).Init();
		yield return gameViewState.WaitForClose();

		GameView.GameResult result = gameViewState.ClosingResult as GameView.GameResult;
		if (result == null)
		{
			result = new GameView.GameResult { GameResultType = GameView.GameResult.ResultType.Quit };
		}
		onResult(result);
	}

	/// <summary>
	/// Saves the result, hands in the presents collected and tells the game the level was solved.
	/// Returns where the map should go: focused on the next level when this one moved the player on.
	/// </summary>
	private MapViewBase.MapViewInitData HandleWin(GameView.GameResult gameResult)
	{
		LevelSession session = ManagerRepository.Get<LevelSession>();
		session.End(GameView.GameResult.ResultType.Won);

		bool firstCompletion = !data.levelProxy.IsCompleted;
		int farthestBefore = MainProgressionManager.Instance.GetFarthestUnlockedLevelIndex();
		data.levelProxy.SaveResult(gameResult.stars, gameResult.points);
		bool didProgress = MainProgressionManager.Instance.GetFarthestUnlockedLevelIndex() > farthestBefore || (firstCompletion && data.levelType != LevelType.Normal);

		if (session.PresentsCollectedInSession > 0)
		{
			ManagerRepository.Get<PresentsManager>().AddCollectedPresents(session.PresentsCollectedInSession);
		}
		if (firstCompletion)
		{
			Analytics.Instance.LogLevelFirstCompleted(session);
			Analytics.Instance.LogReachedLevel(session);
		}

		GameEventManager events = ManagerRepository.Get<GameEventManager>();
		int humanNumber = data.levelProxy.HumanNumber;
		events.Emit(GameEventType.LevelSolved, data, humanNumber);
		EmitLevelEnded(gameResult);
		if (didProgress && data.levelType == LevelType.Normal)
		{
			events.Emit(GameEventType.LevelUnlocked, data.levelProxy.NextLevel, humanNumber + 1);
		}

		LevelProxy next = data.levelProxy.NextLevel;
		return new MapViewBase.MapViewInitData(LevelProxy.Invalid, next.IsValid ? next : data.levelProxy, data.levelType.ToString(), didProgress);
	}

	/// <summary>
	/// LevelEnded carries the level's result as context and the human level number as value.
	/// </summary>
	private void EmitLevelEnded(GameView.GameResult result)
	{
		ManagerRepository.Get<GameEventManager>().Emit(GameEventType.LevelEnded, result, data.levelProxy.IsValid ? data.levelProxy.HumanNumber : data.levelIndex + 1);
	}

	/// <summary>
	/// Back to the map the level belongs to: the tournament and the treasure hunt have their own.
	/// </summary>
	protected virtual void ReturnToMap(MapViewBase.MapViewInitData initData)
	{
		switch (data.levelType)
		{
			case LevelType.Tournament:
				TransitionAnimation.TransitionToView<TournamentView>(initData.levelToShowAtStartup.IsValid ? data.levelIndex : -1);
				break;
			case LevelType.TreasureHunt:
				TransitionAnimation.TransitionToView<TreasureHuntMapView>(initData);
				break;
			default:
				TransitionAnimation.TransitionToView<MapView>(initData);
				break;
		}
	}
}
