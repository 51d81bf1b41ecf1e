/*
 * Runs the in-game screen of a puzzle level. It wires the board, score bars, collect rows and
 * booster buttons to the level session, plays the intro and outro slides, and drives the
 * end-of-level flows. ViewLoad gathers managers and initializes the widgets, and ViewWillAppear
 * builds the board and subscribes to board and game events. Init then starts the intro coroutine,
 * which reveals the board, applies starting and hot-streak boosters and finally hands input to the
 * player. Goal and failure events lead to Close with a GameResult that AnimateOut reads back.
 * Portrait and landscape copies of each widget exist side by side, and ScreenSizeChanged picks the
 * active set.
 */
using Code.System.SpecialContinue;
using static Database;
using Fibers;
using ElraTro.Audio;
using System.Collections;
using System.Collections.Generic;
using Synetro;
using VelviNia.Foundation;
using VelviNia.FeatureManager;
using VelviNia.PuzzleGame.HotStreak;
using VelviNia.PuzzleGame.HotStreak.Data;
using VelviNia.PuzzleGame.MainLevels;
using UnityEngine;

public class GameView : UIView
{
    #region Events
    /// <summary>
    /// Raised from ActivateGameBooster only in the extra-moves, continue and radius-destroyer
    /// branches, and only when the call was flagged as paid for and the booster animation reported
    /// it as used.
    /// </summary>
    public event System.Action InGameBoosterUsed;
    #endregion

    #region Nested classes
    /// <summary>
    /// Passed to Close as the closing result, and AnimateOut casts ClosingResult back to this type.
    /// GoalAchieved fills every field for a win. HandleGameOver sets only the type. GotoMapView
    /// sets the type and anyMoveMade.
    /// </summary>
    public class GameResult
    {
        public enum ResultType { Won, Lost, Quit };

        public int points;
        public int stars;
        public bool anyMoveMade;

        public GameResult() { }

        public ResultType GameResultType { get; set; }
    }

    /// <summary>
    /// Chosen by callers of ShowBoosterMessage. OutOfFocus pushes the board back to z 20 and hides
    /// mask cells. Normal returns it to z 0 and shows them. InFocus pulls it forward to z -8, hides
    /// mask cells and turns grass off on enabled cells.
    /// </summary>
    public enum BoardVisibilityFlag
    {
        OutOfFocus,
        Normal,
        InFocus
    }
    #endregion

    #region Public Member Variables
    /// <summary>
    /// Driven by every flow in this view: ViewWillAppear initializes it, StartStage rebuilds it,
    /// and ViewUnload clears it.
    /// </summary>
    public GameBoard board;

    /// <summary>
    /// Layout boxes the board is fitted into. GetProperReferenceBox picks one by orientation for
    /// board scaling, the intro slide target and the tutorial blocker size.
    /// </summary>
    public UIElement gameBoardSizeReferencePortrait;
    public UIElement gameBoardSizeReferenceLandcape;

    /// <summary>
    /// Intro start point for levels without tutorial steps outside test mode. AnimateIn jumps the
    /// background's portrait pivot here, and AnimateBackgroundIn slides it back to its saved
    /// position.
    /// </summary>
    [SerializeField]
    Transform potraitIntroPivot;

    /// <summary>
    /// The portrait score bar is a UIInstantiator wrapper around its ScoreBar, while the landscape
    /// one carries ScoreBar directly, so every score-bar lookup branches on orientation.
    /// </summary>
    public GameObject scoreBarPortrait;
    public GameObject bottomBarPortrait;
    
    public GameObject scoreBarLandscape;
    public GameObject bottomBarLandscape;

    /// <summary>
    /// Its active state also acts as a flag: Update pauses random board animations while the
    /// tutorial message is showing.
    /// </summary>
    [SerializeField]
    UIInstantiator tutorialMessage;

    /// <summary>
    /// One collect row per orientation. ScreenSizeChanged shows only the instance for the current
    /// orientation, and StartStage deactivates both roots when the goal is not CollectPieces.
    /// </summary>
    [SerializeField]
    UIInstantiator collectBoxRow;
    [SerializeField]
    UIInstantiator collectBoxRowLandscape;

    /// <summary>
    /// Root of the booster message. ViewWillAppear hides it, and ShowBoosterMessage toggles it.
    /// </summary>
    [SerializeField]
    GameObject boosterMessage;

    [SerializeField]
    GameObject boosterMessagePivotPortrait;
    [SerializeField]
    UILabel boosterMessageLabelPortrait;
    
    [SerializeField]
    GameObject boosterMessagePivotLandscape;
    [SerializeField]
    UILabel boosterMessageLabelLandscape;
    
    public GameObject boosterMessageBlackBackground;

    /// <summary>
    /// Points at the label of the current orientation. ScreenSizeChanged and ShowBoosterMessage
    /// both reassign it whenever they run.
    /// </summary>
    [HideInInspector]
    public UILabel boosterMessageLabel;

    
    /// <summary>
    /// Index 0 holds the radius-destroyer button and index 1 the extra-moves button in both lists,
    /// as set in InitializeBoosterButtons. SetBoosterButtonAttention and EnableFreeBoosterOnButton
    /// depend on that order.
    /// </summary>
    public List<UIInstantiator> boosterButtons;
    public List<UIInstantiator> boosterButtonsLandscape;
    /// <summary>
    /// Prefabs for CreateBoosterAnimation, which makes a new instance on each use. The two Free
    /// prefabs serve the reward from the free-goodies view in ResolveBoostsAndObjective.
    /// </summary>
    public ExtraMovesBooster extraMovesBoosterPrefab;
    public RadiusDestroyerBooster radiusDestroyerBoosterPrefab;
    public PiecePainterBooster PiecePainterBoosterPrefab;
    public ColorDestroyerBooster ColorDestroyerBoosterPrefab;
    public PowerPiecesBooster PowerPiecesBoosterPrefab;
    public ExtraMovesFreeBooster ExtraMovesFreeBoosterPrefab;
    public PowerPieceFreeBooster PowerPieceFreeBoosterPrefab;

    /// <summary>
    /// Dimming overlay faded to 0.6 alpha behind the free-goodies view and kept inactive otherwise.
    /// </summary>
    public UISprite blackness;

    [SerializeField]
    private CollectedObjectiveController collectedObjectiveController;
    #endregion

    #region Fibers
    /// <summary>
    /// Fibers let a running flow be stopped from outside. gameEndFiber runs GoalAchieved or
    /// HandleLevelFailed, and musicFiber runs the objective fanfare. ViewWillDisappear terminates
    /// both.
    /// </summary>
    private Fiber gameEndFiber = new Fiber();
    private Fiber musicFiber = new Fiber();

    /// <summary>
    /// initFiber carries the intro started by Init, which EndLevel terminates. animationFiber runs
    /// the buy and use flows of booster taps. hotStreakBoosterFiber runs the hot-streak boosters
    /// started when the last tutorial step completes.
    /// </summary>
    private readonly Fiber animationFiber = new Fiber();
    private readonly Fiber hotStreakBoosterFiber = new Fiber();
    private readonly Fiber initFiber = new Fiber();
    #endregion
    #region Member Variables

    public Transform busyBeeFlyoutPivotPortrait;
    public Transform busyBeeFlyoutPivotLandscape;

    public BoardBuildupAnimationInfo boardBuildupInfo;
    public HoneyCellCollectionAnimationInfo honeyCellCollectInfo;
    #endregion

    /// <summary>
    /// Set when a tutorial step asks for a booster. The next valid booster tap then activates it
    /// directly, skipping the inventory count and buy path, and clears this flag.
    /// </summary>
    private bool allowTutorialBooster = false;
    /// <summary>
    /// Booster highlighted by the current tutorial step. ScreenSizeChanged re-applies its attention
    /// after a rotation, and ActivateGameBooster resets it to None.
    /// </summary>
    private StartBoosterType tutorialBoosterType = StartBoosterType.None;
    /// <summary>
    /// Booster whose message ShowBoosterMessage last showed. ScreenSizeChanged clears its attention
    /// on the old button set and sets it again on the new one, and ActivateGameBooster resets it to
    /// None.
    /// </summary>
    private StartBoosterType selectedBoosterButton = StartBoosterType.None;

    /// <summary>
    /// Either boosterButtons or boosterButtonsLandscape, chosen by ScreenSizeChanged. It is null
    /// until that method first runs.
    /// </summary>
    private List<UIInstantiator> activeBoosterButtons;

    public enum OrientationType
    {
        Portrait,
        Landscape
    }

    /// <summary>
    /// Derived in ScreenSizeChanged from the aspect ratio: 1 or above counts as Portrait, and below
    /// 1 as Landscape.
    /// </summary>
    private OrientationType orientation;

    /// <summary>
    /// Active widget references chosen by ScreenSizeChanged. Code that moves or hides bars later
    /// goes through these rather than the portrait or landscape fields.
    /// </summary>
    private GameObject activeScoreBar;
    private GameObject activeBottomBar;
    private UIInstantiator activeCollectRow;

    /// <summary>
    /// Level parameters read from parameters[0] in ViewLoad and replaced by StartStage.
    /// </summary>
    private GameFlow.LevelFlowParameters data;
    private GameBackgroundView backgroundView;

    /// <summary>
    /// Written only in AnimateIn's two branches that hide the board. AnimateBackgroundIn restores
    /// it under the matching condition.
    /// </summary>
    private Vector3 portraitPivotOriginalPosition;
    /// <summary>
    /// Cached once by the Initialize methods, so StartStage and SetScoreBarStageMoves can update
    /// both orientations without another lookup.
    /// </summary>
    private ScoreBar scoreBarPortraitRef;
    private ScoreBar scoreBarLandscapeRef;
    private CollectBoxRow collectBoxRowPortraitRef;
    private CollectBoxRow collectBoxRowLandscapeRef;

    #region Members that we recieve references to from SessManager
    private LevelSession levelSession;
    private GameEventManager gameEventManager;
    private FirstTimeUserExperienceManager ftueManager;
    #endregion

    private GameplayMusicController gameplayMusicController;
    private AudioSource fanfareAudioSource;

    #region Public Methods

    /// <summary>
    /// Assigned in ViewLoad, so it refers to the most recently loaded game view.
    /// </summary>
    public static GameView Instance;

    /// <summary>
    /// Unwraps the portrait bar through its UIInstantiator, while the landscape bar holds ScoreBar
    /// directly. ScreenSizeChanged must have set activeScoreBar first.
    /// </summary>
    public ScoreBar GetActiveScoreBar()
    {
        if (activeScoreBar == scoreBarPortrait)
        {
            return activeScoreBar.GetComponent<UIInstantiator>().GetInstance<ScoreBar>();
        }
        return activeScoreBar.GetComponent<ScoreBar>();
    }

    /// <summary>
    /// Same unwrap as GetActiveScoreBar, but it branches on orientation. ScreenSizeChanged sets
    /// orientation in the same pass as activeScoreBar, so the two stay in step.
    /// </summary>
    public GameObject ActiveScoreBarAnimationPivot
    {
        get
        {
            return orientation == OrientationType.Portrait
                ? activeScoreBar.GetComponent<UIInstantiator>().GetInstance<ScoreBar>().GetScorebarAnimationPivot()
                : activeScoreBar.GetComponent<ScoreBar>().GetScorebarAnimationPivot();
        }
    }

    /// <summary>
    /// Managers are fetched first because the initializers and later handlers use them.
    /// parameters[0] must be a GameFlow.LevelFlowParameters, or the cast throws. Widgets are
    /// initialized before GameViewInitialized is emitted. The background view is shown last, so
    /// backgroundView is still null during those steps.
    /// </summary>
    protected override void ViewLoad(object[] parameters)
    {
        Instance = this;
        levelSession = ManagerRepository.Get<LevelSession>();
        gameEventManager = ManagerRepository.Get<GameEventManager>();
        ftueManager = ManagerRepository.Get<FirstTimeUserExperienceManager>();

        gameplayMusicController = new GameplayMusicController();

        data = (GameFlow.LevelFlowParameters)parameters[0];

        ManagerRepository.Get<AchievementsManager>().BeginGameSession();
        blackness.gameObject.SetActive(false);

        Level level = levelSession.Level;

        InitializeScoreBar(level);
        InitializeCollectBoxRow(level);
        InitializeBoosterButtons(data, level);

        gameEventManager.Emit(GameEventType.GameViewInitialized, data.levelIndex);

        backgroundView = UIViewManager.Instance.ShowView<GameBackgroundView>(data).View;
    }

    public override IEnumerator AnimateIn()
    {
        // Runs the orientation layout first, so activeScoreBar and the other active references
        // exist before the intro positions are set.
        ScreenSizeChanged();

        bool hideBoard = false;

        if (ftueManager.IsRunning)
        {
            // First-time flow: the pivot's current spot is saved, then its local position is set
            // to 200 units against its up vector.
            var portraitPivot = backgroundView.PortraitPivot;
            portraitPivotOriginalPosition = portraitPivot.localPosition;
            portraitPivot.localPosition = portraitPivot.up*-200f;

            hideBoard = true;
        }
        else if (levelSession.Level.tutorialSteps.Count == 0 && !Level.InTestMode)
        {
            // Level without tutorial steps outside test mode: after saving the spot, the pivot
            // jumps to potraitIntroPivot's world position.
            var portraitPivot = backgroundView.PortraitPivot;
            portraitPivotOriginalPosition = portraitPivot.localPosition;

            portraitPivot.position = potraitIntroPivot.position;

            hideBoard = true;
        }

        // Bars start off-screen by the same amounts AnimateUIIn moves them back: 200 for the
        // portrait bars and the landscape bottom bar, and 2000 for the landscape score bar.
        // Changing one side without the other leaves a bar misplaced.
        scoreBarPortrait.transform.localPosition += Vector3.up * 200;
        scoreBarLandscape.transform.localPosition += Vector3.up * 2000;

        bottomBarPortrait.transform.localPosition += Vector3.down * 200;
        bottomBarLandscape.transform.localPosition += Vector3.down * 200;

        // In both hiding branches the board stays inactive until AnimateBoardIn activates it.
        if (hideBoard)
        {
            board.gameObject.SetActive(false);
        }

        yield return TransitionAnimation.AnimateOut();
    }

    /// <summary>
    /// Reads the GameResult passed to Close. Quit plays nothing, and the first-time flow plays its
    /// own end animation with input blocked. A loss plays nothing for OneLifeChallenge, and
    /// otherwise the lose animation plus the slide-out. A win slides out only for Normal, Gate,
    /// Tournament and Challenge levels.
    /// </summary>
    public override IEnumerator AnimateOut()
    {
        var gameResult = (GameResult)ClosingResult;
        var resultType = gameResult.GameResultType;

        if (resultType == GameResult.ResultType.Quit)
        {
            yield break;
        }
        
        if (ftueManager.IsRunning)
        {
            UICamera.DisableInput();

            yield return GameplayTheater.Instance.FirstLevelEndAnimation();

            UICamera.EnableInput();
            yield break;
        }
        
        if (resultType == GameResult.ResultType.Lost)
        {
            if (data.levelType == GameFlow.LevelType.OneLifeChallenge)
            {
                yield break;
            }

            backgroundView.LoseAnimation();
            yield return FiberHelper.RunParallel(AnimateBackgroundAndBoardOut(), AnimateUIOut());
            yield break;
        }

        if (data.levelType == GameFlow.LevelType.Normal || data.levelType == GameFlow.LevelType.Gate || data.levelType == GameFlow.LevelType.Tournament || data.levelType == GameFlow.LevelType.Challenge)
        {
            yield return FiberHelper.RunParallel(AnimateBackgroundAndBoardOut(), AnimateUIOut());
        }
    }

    /// <summary>
    /// Moves the board and both background pivots down by screen height plus 600. On a
    /// 1920-pixel-tall screen that is 2520 local units. The portrait pivot is then disabled.
    /// </summary>
    private IEnumerator AnimateBackgroundAndBoardOut()
    {
        yield return FiberHelper.RunParallel(
             AnimateElementOut(board.transform, Vector3.down * (Screen.height + 600)),
             AnimateElementOut(backgroundView.LandscapePivot, Vector3.down * (Screen.height + 600)),
             AnimateElementOut(backgroundView.PortraitPivot, Vector3.down * (Screen.height + 600))
             );

        backgroundView.PortraitPivot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Mirror of AnimateUIIn: score bars go up and bottom bars go down by the distances AnimateIn
    /// used.
    /// </summary>
    private IEnumerator AnimateUIOut()
    {
        yield return FiberHelper.RunParallel(
            AnimateElementOut(scoreBarPortrait.transform, Vector3.up * 200),
            AnimateElementOut(scoreBarLandscape.transform, Vector3.up * 2000),
            AnimateElementOut(bottomBarPortrait.transform, Vector3.down * 200),
            AnimateElementOut(bottomBarLandscape.transform, Vector3.down * 200)
            );
    }

    /// <summary>
    /// Relative 0.4-second move starting from wherever the transform currently is.
    /// </summary>
    private IEnumerator AnimateElementOut(Transform targetTransform, Vector3 distance)
    {
        yield return FiberAnimation.MoveLocalTransform(targetTransform,
            targetTransform.localPosition,
            targetTransform.localPosition + distance,
            Curves.easeInOutSoft, 0.4f);
    }

    /// <summary>
    /// Keeps references to both orientations' score bars, so later updates reach the hidden one
    /// too.
    /// </summary>
    private void InitializeScoreBar(Level level)
    {
        scoreBarPortraitRef = scoreBarPortrait.GetComponent<UIInstantiator>().GetInstance<ScoreBar>();
        scoreBarPortraitRef.Initialize(level);

        scoreBarLandscapeRef = scoreBarLandscape.GetComponent<ScoreBar>();
        scoreBarLandscapeRef.Initialize(level);
    }

    /// <summary>
    /// Each row is activated before GetInstance is called, and both rows share
    /// collectedObjectiveController.
    /// </summary>
    private void InitializeCollectBoxRow(Level level)
    {
        collectBoxRow.gameObject.SetActive(true);
        collectBoxRowPortraitRef = collectBoxRow.GetInstance<CollectBoxRow>();
        collectBoxRowPortraitRef.Initialize(level, collectedObjectiveController);

        collectBoxRowLandscape.gameObject.SetActive(true);
        collectBoxRowLandscapeRef = collectBoxRowLandscape.GetInstance<CollectBoxRow>();
        collectBoxRowLandscapeRef.Initialize(level, collectedObjectiveController);
    }

    private void InitializeBoosterButtons(GameFlow.LevelFlowParameters levelFlowParameters, Level level)
    {
        /* Boosters are initialized with index instead of levelFlowParameters.levelId. The
         * `Gate` types are not working with levelFlowParameters.levelId.
         */
        var levelIndex = levelFlowParameters.levelType == GameFlow.LevelType.Normal
            ? levelFlowParameters.levelIndex
            : MainProgressionManager.Instance.GetFarthestUnlockedLevelIndex();

        // In both orientation lists, index 0 gets RadiusDestroyer and index 1 ExtraMoves. A
        // booster listed in level.disabledBoosters is passed in as disabled.
        boosterButtons[0].GetInstance<StartBoosterButton>().Initialize(StartBoosterType.RadiusDestroyer, levelIndex, false, false, level.disabledBoosters.Contains(StartBoosterType.RadiusDestroyer));
        boosterButtons[1].GetInstance<StartBoosterButton>().Initialize(StartBoosterType.ExtraMoves, levelIndex, false, false, level.disabledBoosters.Contains(StartBoosterType.ExtraMoves));

        boosterButtonsLandscape[0].GetInstance<StartBoosterButton>().Initialize(StartBoosterType.RadiusDestroyer, levelIndex, false, false, level.disabledBoosters.Contains(StartBoosterType.RadiusDestroyer));
        boosterButtonsLandscape[1].GetInstance<StartBoosterButton>().Initialize(StartBoosterType.ExtraMoves, levelIndex, false, false, level.disabledBoosters.Contains(StartBoosterType.ExtraMoves));
    }

    protected override void ViewUnload()
    {
        // The board keeps its state until the view unloads, so AnimateOut can still move it after
        // Close.
        board.Clear();
    }

    protected override void ViewWillAppear()
    {
        // Forces the dimming sprite to rebuild its geometry before first use.
        blackness.MarkAsChanged();
        blackness.UpdateGeometry();

        boosterMessage.SetActive(false);

        // Board events are hooked before board.Initialize, so a tutorial step started during
        // initialization reaches the handlers. ViewWillDisappear unhooks them.
        board.TutorialStepStarted += HandleTutorialStepStarted;
        board.TutorialStepCompleted += HandleTutorialStepCompleted;

        // The board goes onto the background view's layer when one was shown, otherwise onto this
        // view's layer.
        int layer = backgroundView != null ? backgroundView.gameObject.layer : gameObject.layer;
        board.Initialize(data, this, collectedObjectiveController, layer);

        gameEventManager.OnGameEvent += HandleGameEvent;

        ScreenSizeChanged();
    }

    protected override void ViewDidAppear()
    {
        // Keeps the screen awake during play. SettingsButtonClicked puts back the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public void Init()
    {
        // Starts the intro flow on initFiber, which EndLevel and ViewWillDisappear can terminate.
        initFiber.Start(ResolveBoostsAndObjective());
    }

    public void StartStage(GameFlow.LevelFlowParameters newData)
    {
        data = newData;

        // Starts a fresh session with a new session id. The board is then rebuilt at unit scale
        // before the score and collect widgets are initialized again.
        levelSession.StartNewGame(data, data.boosters, levelSession.CreateSessionID());

        board.Reset();
        board.UpdateData(data);
        board.transform.localScale = Vector3.one;
        board.BuildBoardFromLevel();

        var level = levelSession.Level;

        scoreBarPortraitRef.Initialize(level);
        scoreBarLandscapeRef.Initialize(level);

        // The collect rows' roots are shown only for CollectPieces goals, and only then
        // initialized again for the new level.
        if (level.goalType != GoalType.CollectPieces)
        { // Hide the CollectRow when the goal is not collect something
            collectBoxRow.gameObject.SetActive(false);
            collectBoxRowLandscape.gameObject.SetActive(false);
        }
        else
        {
            collectBoxRow.gameObject.SetActive(true);
            collectBoxRowLandscape.gameObject.SetActive(true);

            collectBoxRowPortraitRef.Initialize(level, collectedObjectiveController);
            collectBoxRowLandscapeRef.Initialize(level, collectedObjectiveController);
        }
        
        // Re-applies the orientation layout so the active widgets and board scale match the new
        // stage.
        ScreenSizeChanged();
    }

    public void SetScoreBarStageIndex(int stageIndex)
    {
    }

    public void SetScoreBarStageMoves(int moves)
    {
        // Writes both orientations so a rotation shows the same count.
        scoreBarPortraitRef.movesLabel.text = moves.ToString();
        scoreBarLandscapeRef.movesLabel.text = moves.ToString();
    }

    public IEnumerator ResolveRemainingPowerBees()
    {
        yield return board.ResolveRemainingBeesOfType(PieceType.PowerPiece);
    }

    /// <summary>
    /// Reached from the GoalAchieved game event. It hides the tutorial message and terminates the
    /// intro if it is still running, then starts the win flow on gameEndFiber.
    /// </summary>
    public void EndLevel()
    {
        ToggleTutorialMessage(false);

        initFiber.Terminate();
        gameEndFiber.Start(GoalAchieved());
    }

    private IEnumerator ResolveBoostsAndObjective()
    {
        // Input stays blocked while this polls once per frame until the board reports it is built.
        UICamera.DisableInput();

        while (!board.BoardIsBuilt)
        {
            yield return null;
        }

        UICamera.EnableInput();

        // The objective slide-in appears only for levels without tutorial steps outside test mode.
        // The fanfare runs in parallel on musicFiber and switches to gameplay music when it ends.
        // Other levels start gameplay music at once.
        if (levelSession.Level.tutorialSteps.Count == 0 && !Level.InTestMode)
        {
            var objectiveVS = UIViewManager.Instance.ShowView<ObjectiveSlideInView>(data);

            musicFiber.Start(FanfareAndMusicFlow(levelSession.Level.goalType));
            GameplayTheater.Instance.OnObjectiveSlideInShown(levelSession.Level.goalType);
            yield return objectiveVS.WaitForClose();
            GameplayTheater.Instance.OnObjectiveSlideInHidden(levelSession.Level.goalType);
        }
        else
        {
            SetGameMusic(levelSession.Level.goalType);
        }

        // Input stays blocked through the intro animations until the final tutorial step is
        // applied.
        UICamera.DisableInput();

        // Intro UI Animation:
        if (ftueManager.IsRunning)
        {
            // The first-time flow runs its steps one after another, with the first-level animation
            // and piece spawn between board and UI. Other levels slide UI, background and board
            // together.
            yield return AnimateBackgroundIn();
            yield return AnimateBoardIn();

            yield return GameplayTheater.Instance.FirstLevelStartAnimation();

            yield return board.PlayPiecesSpawnAnimationFirstLevel();

            yield return AnimateUIIn();
        }
        else
        {
            yield return FiberHelper.RunParallel(
                AnimateUIIn(),
                AnimateBackgroundIn(),
                AnimateBoardIn());
        }

        // RemoveWaffles levels hide mask cells during the honey attention animation and show them
        // afterwards. Slow buildup uses a 0.5 pause and multiplier 3 instead of 0.2 and 1.5, so
        // the fixed waits add up to 1.0 instead of 0.7 seconds.
        if (levelSession.Level.goalType == GoalType.RemoveWaffles)
        {
            float pauseBetweenBuildup = 0.2f;
            float buildupMultiplier = 1.5f;
            if (levelSession.Level.useSlowBuildupAnimations)
            {
                pauseBetweenBuildup = 0.5f;
                buildupMultiplier = 3f;
            }

            MaskCellGenerator.HideMaskCells();
            yield return FiberHelper.Wait(0.5f);
            yield return board.PlayHoneyAttentionAnimation(true, buildupMultiplier);
            yield return FiberHelper.Wait(pauseBetweenBuildup);
            MaskCellGenerator.ShowMaskCells();
        }

        // The first-time flow already spawned pieces above and skips starting boosters as well.
        if (!ftueManager.IsRunning)
        {
            yield return board.PlayPiecesSpawnAnimation();
            yield return ResolveStartingBoosters();
        }

        var didWatchFreeFood = false;
        var paidForFreeBee = false;
        // The free-goodies offer needs a level without tutorial steps outside test mode, and the
        // ad manager must enable it for this level.
        if ((levelSession.Level.tutorialSteps.Count == 0 && !Level.InTestMode) &&
           ManagerRepository.Get<AdManager>().IsFreeBoostVideoEnabledForLevel())
        {
            blackness.gameObject.SetActive(true);
            blackness.MarkAsChanged();
            blackness.UpdateGeometry();

            // Fades the overlay from 0 to 0.6 alpha over 0.1 seconds. The fade after the view
            // mirrors it back to 0.
            yield return FiberAnimation.Animate(0.1f, t => blackness.Alpha = t * 0.6f);

            var freeViewVS = UIViewManager.Instance.ShowView<FreeGoodiesView>();
            // Input is enabled only while the free-goodies view is open.
            UICamera.EnableInput();
            yield return freeViewVS.WaitForClose();

            var result = (FreeGoodiesView.FreeGoodiesInfo)freeViewVS.ClosingResult;
            didWatchFreeFood = result.gotFreeBee;
            paidForFreeBee = result.paidForFreeBee;

            if (didWatchFreeFood)
            {
                // The session picks the free bee. ExtraMoves animates into the score bar, and any
                // other type plays the free power-piece animation.
                var freeBee = levelSession.GetRandomFreeBee(paidForFreeBee);

                switch (freeBee)
                {
                    case FreeBoostType.ExtraMoves:
                        yield return ExtraMoveBeeHelper();
                        break;
                    default:
                        var powerAnimator = CreateBoosterAnimation(PowerPieceFreeBoosterPrefab);
                        yield return powerAnimator.Animate(this);
                        break;
                }

                gameEventManager.Emit(GameEventType.UsedFreeInSessionBooster);
            }

            yield return FiberAnimation.Animate(0.1f, t => blackness.Alpha = (1 - t) * 0.6f);

            blackness.gameObject.SetActive(false);

            // Input is blocked again so the tutorial step is applied before the player can touch
            // the board.
            UICamera.DisableInput();
        }

        // The tutorial step and idle countdown start only after every intro step, and then the
        // player gets input.
        board.ApplyTutorialStep();
        board.StartIdleCountdown();
        UICamera.EnableInput();
    }

    private IEnumerator ResolveStartingBoosters()
    {
        // With a tutorial, hot-streak boosters are deferred until HandleTutorialStepCompleted sees
        // the last step.
        if (!board.HasTutorial())
        {
            yield return ResolveHotStreakBoosters();
        }

        // Starting boosters are activated in list order, without waiting for input and without a
        // user-care save. ExtraMoves shows the free mark on both index-1 buttons during its
        // activation.
        var startingBoostersList = ManagerRepository.Get<LevelSession>().StartingBoosters;
        for (int i = 0; i < startingBoostersList.Count; ++i)
        {
            var isFreeBoosterLabelEnabled = false;
            var currentBoosterType = startingBoostersList[i];
            if (currentBoosterType == StartBoosterType.ExtraMoves)
            {
                EnableFreeBoosterOnButton(true);
                isFreeBoosterLabelEnabled = true;
            }

            yield return ActivateGameBooster(currentBoosterType, false, false);

            if (isFreeBoosterLabelEnabled)
            {
                EnableFreeBoosterOnButton(false);
            }
        }
    }

    private IEnumerator ResolveHotStreakBoosters()
    {
        var levelSession = ManagerRepository.Get<LevelSession>();
        // Only levels from the main level database that are not gate levels get hot-streak
        // boosters.
        if (!(levelSession.LevelProxy.RootDatabase is MainLevelDatabase)
            || levelSession.IsGateLevel)
        {
            yield break;
        }

        var hotStreakManager = FeatureManager.GetFeatureHandler<HotStreakManager>();
        // Bonus for the current tier. The message and a 1.5-second pause appear only when it is
        // non-empty.
        var boosters = hotStreakManager.GetBonusForTier(hotStreakManager.CurrentTierIndex);
        if (boosters.Count > 0)
        {
            SingletonAsset<EffectManager>.Instance.SpawnGameMessage(
                Vector3.zero + Vector3.back * 10.0f,
                gameObject.layer,
                L.Get("Hot Streak!"), string.Empty);

            yield return FiberHelper.Wait(1.5f);
        }

        // Each entry is activated Amount times with paidFor and consumeInventory false, so
        // inventory is untouched. Entries with amounts 2 and 1 give three activations in order.
        foreach (var booster in boosters)
        {
            for (var i = 0; i < booster.Amount; i++)
            {
                var boosterType = ManagerRepository.Get<BoostManager>().GetBoosterFromRewardString(booster.ItemId);
                yield return ActivateGameBooster(boosterType, false, false, false, false);
            }
        }
    }

    private void EnableFreeBoosterOnButton(bool enable)
    {
        // Index 1 is the extra-moves button in both lists.
        boosterButtons[1].GetInstance<StartBoosterButton>().EnableFreeBoosterMark(enable);
        boosterButtonsLandscape[1].GetInstance<StartBoosterButton>().EnableFreeBoosterMark(enable);
    }

    private T CreateBoosterAnimation<T>(T boosterPrefab) where T: BoosterAnimation
    {
        // A new instance is made on each call, parented under this view and moved to its layer so
        // it renders with the rest of the view.
        var boosterAnim = Instantiate(boosterPrefab);
        boosterAnim.transform.parent = transform;
        boosterAnim.gameObject.SetLayerRecursively(gameObject.layer);
        return boosterAnim;
    }

    private void ConsumeBooster(StartBoosterType boosterType, bool saveToUserCareManager)
    {
        // Takes one booster from inventory, records it in the session and emits BoosterUsed. The
        // user-care save happens only on request.
        ManagerRepository.Get<BoostManager>().ConsumeBooster(boosterType);
        ManagerRepository.Get<LevelSession>().RecordBoosterUsed(boosterType);
        ManagerRepository.Get<GameEventManager>().Emit(GameEventType.BoosterUsed, boosterType);

        if (saveToUserCareManager)
        {
            ManagerRepository.Get<UserCareManager>().SaveUsedBoosters(boosterType);
        }
    }

    private IEnumerator AnimateBackgroundIn()
    {
        // The same condition as the two branches in AnimateIn that saved
        // portraitPivotOriginalPosition. Levels with tutorial steps or in test mode skip the slide.
        if ((levelSession.Level.tutorialSteps.Count == 0 && !Level.InTestMode) || ftueManager.IsRunning)
        {
            // Slides the pivot over 0.5 seconds from its current spot back to the position
            // AnimateIn saved.
            yield return FiberHelper.RunParallel(
                FiberAnimation.MoveLocalTransform(backgroundView.PortraitPivot,
                    backgroundView.PortraitPivot.localPosition,
                    portraitPivotOriginalPosition,
                    Curves.easeIn, 0.5f)
                );
        }
    }

    private IEnumerator AnimateUIIn()
    {
        // Relative moves that reverse AnimateIn's offsets. Each call moves the bars again from
        // wherever they stand.
        yield return FiberHelper.RunParallel(
            FiberAnimation.MoveLocalTransform(scoreBarPortrait.transform,
                scoreBarPortrait.transform.localPosition,
                scoreBarPortrait.transform.localPosition + Vector3.down * 200,
                Curves.easeIn, 0.5f
                ),
            FiberAnimation.MoveLocalTransform(scoreBarLandscape.transform,
                scoreBarLandscape.transform.localPosition,
                scoreBarLandscape.transform.localPosition + Vector3.down * 2000,
                Curves.easeIn, 0.5f
                ),
            FiberAnimation.MoveLocalTransform(bottomBarPortrait.transform,
                bottomBarPortrait.transform.localPosition,
                bottomBarPortrait.transform.localPosition + Vector3.up * 200,
                Curves.easeIn, 0.5f
                ),
            FiberAnimation.MoveLocalTransform(bottomBarLandscape.transform,
                bottomBarLandscape.transform.localPosition,
                bottomBarLandscape.transform.localPosition + Vector3.up*200f,
                Curves.easeIn, 0.5f
                )
            );
    }

    private IEnumerator AnimateBoardIn()
    {
        // The board is activated in every case. The slide runs only under the same condition that
        // made AnimateIn hide it.
        board.gameObject.SetActive(true);

        if ((levelSession.Level.tutorialSteps.Count == 0 && !Level.InTestMode) || ftueManager.IsRunning)
        {
            yield return FiberAnimation.Animate(0.5f, Curves.easeIn, t =>
            {
                // The reference box is read again each frame, so the slide follows an orientation
                // change mid-animation. The start point is the target lowered by screen height
                // plus 500, and the ScaleBoard result is added as an offset.
                var localPosition = GetProperReferenceBox().transform.localPosition;
                var target = new Vector3(localPosition.x, localPosition.y);
                board.transform.localPosition = FiberAnimation.LerpNoClamp(target + Vector3.down * (Screen.height + 500), target, t) + board.ScaleBoard(GetProperReferenceBox(), true);
            }, false);
        }
    }

    private IEnumerator ExtraMoveBeeHelper()
    {
        var extraMovesAnimator = CreateBoosterAnimation(ExtraMovesFreeBoosterPrefab);
        // Unwraps the score bar by orientation, as ActiveScoreBarAnimationPivot does.
        var target = orientation == OrientationType.Portrait
            ? activeScoreBar.GetComponent<UIInstantiator>().GetInstance<ScoreBar>()
            : activeScoreBar.GetComponent<ScoreBar>();
        yield return extraMovesAnimator.Animate(this, target, 1);
    }

    protected override void ViewWillDisappear()
    {
        // Stops running flows and unhooks the handlers added in ViewWillAppear.
        musicFiber.Terminate();
        gameEndFiber.Terminate();
        animationFiber.Terminate();
        initFiber.Terminate();

        board.TutorialStepStarted -= HandleTutorialStepStarted;
        board.TutorialStepCompleted -= HandleTutorialStepCompleted;

        gameEventManager.OnGameEvent -= HandleGameEvent;
    }

    private void EndSession(GameResult result = null)
    {
        // Without a result the session is left without an End call. ShowSettingsViewCr uses this
        // form before GotoMapView.
        if (result != null)
        {
            levelSession.End(result.GameResultType);
        }
    }

    private void SetBoosterButtonAttention(StartBoosterType boosterType, bool wantAttention, bool hidePlusAndAmount)
    {
        // Every type except ExtraMoves maps to index 0. An index beyond the active list's length
        // returns without changes.
        int index = 0;

        if (boosterType == StartBoosterType.ExtraMoves)
        {
            index = 1;
        }

        if (index >= activeBoosterButtons.Count)
        {
            return;
        }

        StartBoosterButton button = activeBoosterButtons[index].GetInstance<StartBoosterButton>();

        button.WantsAttention = wantAttention;

        button.HidePlusAndAmount(hidePlusAndAmount);

        Vector3 localPos = activeBoosterButtons[index].transform.localPosition;
        // Attention pulls the button forward to z -50, and clearing it puts it back to z 0.
        localPos.z = wantAttention ? -50 : 0;
        activeBoosterButtons[index].transform.localPosition = localPos;
        button.UpdateUI();

        // The same-index button of the other orientation refreshes its UI, so its look matches
        // after a rotation.
        StartBoosterButton otherButton = orientation == OrientationType.Portrait
            ? boosterButtonsLandscape[index].GetInstance<StartBoosterButton>()
            : boosterButtons[index].GetInstance<StartBoosterButton>();

        otherButton.UpdateUI();
    }

    private void HandleTutorialStepStarted(TutorialStep step)
    {
        ToggleTutorialMessage(true);

        // Booster-use tutorial steps highlight the matching button with plus and amount hidden,
        // and allow one direct activation through BoosterButtonClicked.
        if (step.dismissType == TutorialDismissType.UseBoosterBomb)
        {
            SetBoosterButtonAttention(StartBoosterType.RadiusDestroyer, true, true);
            tutorialBoosterType = StartBoosterType.RadiusDestroyer;
            allowTutorialBooster = true;
        }
        else if (step.dismissType == TutorialDismissType.UseBoosterExtraMoves)
        {
            SetBoosterButtonAttention(StartBoosterType.ExtraMoves, true, true);
            tutorialBoosterType = StartBoosterType.ExtraMoves;
            allowTutorialBooster = true;
        }

        var message = tutorialMessage.GetInstance<TutorialMessage>();
        message.ResizeBackgroundBlocker(GetProperReferenceBox().transform.position);
        // The message's own dismiss callback completes this step.
        message.ChangeStep(step, () => HandleTutorialStepCompleted(step));
    }

    private void HandleTutorialStepCompleted(TutorialStep step)
    {
        ToggleTutorialMessage(false);

        // The step can be null when BoosterButtonClicked completes it, so the board's current step
        // is checked too. Tap-to-continue steps advance here.
        if (board.IsTutorialStep(step, TutorialDismissType.TapToContinue)
            || board.IsCurrentTutorialStep(TutorialDismissType.TapToContinue))
        {
            board.ApplyTutorialStep();
        }

        // After the last tutorial step, hot-streak boosters run on their own fiber.
        if (board.IsLastTutorialStep())
        {
            hotStreakBoosterFiber.Start(ResolveHotStreakBoosters());
        }
    }

    private void ToggleTutorialMessage(bool active)
    {
        tutorialMessage.gameObject.SetActive(active);
    }

    private void HandleGameEvent(GameEvent e)
    {
        switch (e.type)
        {
            case GameEventType.GoalAchieved:
                EndLevel();
                break;
            case GameEventType.LevelFailed:
                ToggleTutorialMessage(false);
                // For LevelFailed, the event context is cast to the session state that decides
                // which continue offer follows.
                gameEndFiber.Start(HandleLevelFailed((LevelSession.SessionState)e.context));
                break;
            case GameEventType.MoveMade:
                // Each move re-evaluates the booster attention pulses.
                BoosterButtonExtraAttentionUpdate();
                break;
        }
    }

    void Update()
    {
        // Random board animations pause while the tutorial message is active.
        if (!tutorialMessage.gameObject.activeInHierarchy)
        {
            board.UpdateRandomAnimation();
        }
    }

    private UIElement GetProperReferenceBox()
    {
        return orientation == OrientationType.Portrait
            ? gameBoardSizeReferencePortrait.GetElement()
            : gameBoardSizeReferenceLandcape.GetElement();
    }

    /// <summary>
    /// The order matters: attention on the selected booster is cleared on the old button set before
    /// the active references switch.
    /// </summary>
    protected override void ScreenSizeChanged()
    {
        if (selectedBoosterButton != StartBoosterType.None)
        {
            SetBoosterButtonAttention(selectedBoosterButton, false, allowTutorialBooster);
        }
        
        // Board z is kept only while the board is deciding for extra moves, and otherwise reset to
        // 0 by ScaleBoard.
        var oldBoardZ = board.IsDecidingForExtraMoves ? board.transform.localPosition.z : 0;
		
        float aspectRatio = UIViewManager.Instance.CurrentAspectRatio;

        activeScoreBar = aspectRatio >= 1f ? scoreBarPortrait : scoreBarLandscape;
        activeBottomBar = aspectRatio >= 1f ? bottomBarPortrait : bottomBarLandscape;
        activeCollectRow = aspectRatio >= 1f ? collectBoxRow : collectBoxRowLandscape;
        // Refreshes the collect row about to be shown with a null argument.
        activeCollectRow.GetComponent<Instantiator.Instantiator>().GetInstance<CollectBoxRow>().UpdateUI(null);
        activeBoosterButtons = aspectRatio >= 1f ? boosterButtons : boosterButtonsLandscape;

        orientation = aspectRatio >= 1f ? OrientationType.Portrait : OrientationType.Landscape;

        boosterMessagePivotPortrait.SetActive(orientation == OrientationType.Portrait);
        boosterMessageLabelPortrait.gameObject.SetActive(orientation == OrientationType.Portrait);

        boosterMessagePivotLandscape.SetActive(orientation == OrientationType.Landscape);
        boosterMessageLabelLandscape.gameObject.SetActive(orientation == OrientationType.Landscape);

        boosterMessageLabel = orientation == OrientationType.Portrait
            ? boosterMessageLabelPortrait
            : boosterMessageLabelLandscape;

        collectBoxRow.GetInstance<CollectBoxRow>().gameObject.SetActive(orientation == OrientationType.Portrait);
        collectBoxRowLandscape.GetInstance<CollectBoxRow>().gameObject.SetActive(orientation == OrientationType.Landscape);

        if (aspectRatio < 1) // Portrait (4:3)
        {
            // Widens the landscape score bar for ratios below 1, capped at 1.2. Ratio 0.9 gives
            // 1.1 and x = -350*1.1 - 25 = -410. Ratio 0.75 gives 1.25, clamped to 1.2, and x =
            // -445.
            float aspectRatioExtra = Mathf.Clamp(1f + (1f - aspectRatio), 1f, 1.2f);

            scoreBarLandscape.transform.localScale = new Vector3(aspectRatioExtra, aspectRatioExtra, 1f);
            scoreBarLandscape.transform.localPosition = new Vector3(-350 * aspectRatioExtra - 25, scoreBarLandscape.transform.localPosition.y, scoreBarLandscape.transform.localPosition.z);
        }

        // The board is rescaled only while it is active. Selection is cleared first, and a running
        // tutorial step is refreshed afterwards.
        if (GameBoard.Instance != null && board.gameObject.activeInHierarchy)
        {
            GameBoard.Instance.ClearSelection();
            GameBoard.Instance.ScaleBoard(GetProperReferenceBox(), false, oldBoardZ);

            if (board.IsCurrentTutorialStep())
            {
                board.RefreshTutorialStep();
            }
        }

        var message = tutorialMessage.GetInstance<TutorialMessage>();
        // The tutorial message may have no instance yet, so the blocker is resized only when one
        // exists.
        if (message != null)
        {
            message.ResizeBackgroundBlocker(GetProperReferenceBox().transform.position);
        }

        // Once the session is Completed, the bars keep their current active state and attention is
        // not re-applied.
        if (levelSession.State != LevelSession.SessionState.Completed)
        {
            scoreBarPortrait.SetActive(aspectRatio >= 1f);
            bottomBarPortrait.SetActive(aspectRatio >= 1f);

            scoreBarLandscape.SetActive(aspectRatio < 1f);
            bottomBarLandscape.SetActive(aspectRatio < 1f);

            // While a booster awaits acceptance, the active bars go to z 20, matching
            // ShowBoosterMessage with its message shown.
            if (board.IsWaitingForBoosterAcceptance == true)
            {
                activeScoreBar.transform.localPosition = new Vector3(activeScoreBar.transform.localPosition.x, activeScoreBar.transform.localPosition.y, 20f);
                activeBottomBar.transform.localPosition = new Vector3(activeBottomBar.transform.localPosition.x, activeBottomBar.transform.localPosition.y, 20f);
            }

            // A tutorial booster takes precedence over a selected one when attention is
            // re-applied.
            if (tutorialBoosterType != StartBoosterType.None)
            {
                SetBoosterButtonAttention(tutorialBoosterType, allowTutorialBooster, allowTutorialBooster);
            }
            else if (selectedBoosterButton != StartBoosterType.None)
            {
                SetBoosterButtonAttention(selectedBoosterButton, true, false);
            }
        }
    }

    public void ShowBoosterMessage(StartBoosterType id, bool showMessage, bool showButton, BoardVisibilityFlag boardVisibility)
    {
        // Remembered so ScreenSizeChanged can move this state across a rotation.
        selectedBoosterButton = id;

        boosterMessage.SetActive(showMessage);
        // Child sprites rebuild their geometry after the message's active state changes.
        var sprites = boosterMessage.GetComponentsInChildren<UISprite>();
        foreach (var sprite in sprites)
        {
            sprite.MarkAsChanged();
            sprite.UpdateGeometry();
        }

        SetBoosterButtonAttention(id, showButton, false);

        boosterMessagePivotPortrait.SetActive(orientation == OrientationType.Portrait);
        boosterMessageLabelPortrait.gameObject.SetActive(orientation == OrientationType.Portrait);

        boosterMessagePivotLandscape.SetActive(orientation == OrientationType.Landscape);
        boosterMessageLabelLandscape.gameObject.SetActive(orientation == OrientationType.Landscape);

        boosterMessageLabel = orientation == OrientationType.Portrait
            ? boosterMessageLabelPortrait
            : boosterMessageLabelLandscape;

        var scoreBarPosition = activeScoreBar.transform.position;
        var bottomBarPosition = activeBottomBar.transform.position;
        var boardPosition = board.transform.position;

        // The bars go to z 20 behind the message while it shows, and to z -10 otherwise.
        if (showMessage)
        {
            scoreBarPosition.z = 20;
            bottomBarPosition.z = 20;
        }
        else
        {
            scoreBarPosition.z = -10;
            bottomBarPosition.z = -10;
        }

        switch (boardVisibility)
        {
            case BoardVisibilityFlag.OutOfFocus:
                MaskCellGenerator.HideMaskCells();
                boardPosition.z = 20;
                break;

            case BoardVisibilityFlag.Normal:
                MaskCellGenerator.ShowMaskCells();
                boardPosition.z = 0;
                break;

            case BoardVisibilityFlag.InFocus:
                MaskCellGenerator.HideMaskCells();
                boardPosition.z = -8f;
                break;
        }

        activeScoreBar.transform.position = scoreBarPosition;
        activeBottomBar.transform.position = bottomBarPosition;
        board.transform.position = boardPosition;

        // Disabled cells are skipped. Grass is off only in the InFocus state.
        for (int i = 0; i < board.BoardCells.Count; i++)
        {
            Hex hex = board.BoardCells[i];
            if (!hex.Disabled)
            {
                hex.GrassEnabled = boardVisibility == BoardVisibilityFlag.InFocus ? false : true;
            }
        }
    }

    public IEnumerator ActivateGameBooster(StartBoosterType id, bool saveToUserCareManager = true,
        bool waitForPlayerInput = true, bool paidFor = false, bool consumeInventory = true)
    {
        // Each case instantiates its animation and waits for it. Inventory is consumed only when
        // consumeInventory is true, and only after the animation, so an unused booster costs
        // nothing.
        switch (id)
        {
            case StartBoosterType.ExtraMoves:
            case StartBoosterType.Continue:
            {
                var boosterAnim = CreateBoosterAnimation(extraMovesBoosterPrefab);
                // Continue shares the extra-moves animation. Consumption and the paid event wait
                // for the animation's used callback.
                yield return boosterAnim.Animate(this, 5, waitForPlayerInput, used =>
                {
                    if (used)
                    {
                        if (consumeInventory)
                        {
                            ConsumeBooster(id, saveToUserCareManager);
                        }

                        if (paidFor)
                        {
                            OnInGameBoosterUsed();
                        }
                    }
                });
                // Clears the button highlight and advances an extra-moves tutorial step if it is
                // current.
                ClearBoosterButtonAttention(id, TutorialDismissType.UseBoosterExtraMoves);
                break;
            }

            case StartBoosterType.RadiusDestroyer:
            {
                var boosterAnim = CreateBoosterAnimation(radiusDestroyerBoosterPrefab);
                yield return boosterAnim.Animate(this,
                    used =>
                    {
                        if (used)
                        {
                            if (consumeInventory)
                            {
                                ConsumeBooster(id, saveToUserCareManager);
                            }

                            if (paidFor)
                            {
                                OnInGameBoosterUsed();
                            }
                        }
                    });
                ClearBoosterButtonAttention(id, TutorialDismissType.UseBoosterBomb);
                break;
            }

            case StartBoosterType.PiecePainter:
            {
                var piecePainterAnimator = CreateBoosterAnimation(PiecePainterBoosterPrefab);
                yield return piecePainterAnimator.Animate(this, used =>
                {
                    // The paid-for event is not raised for PiecePainter.
                    if (used && consumeInventory)
                    {
                        ConsumeBooster(id, saveToUserCareManager);
                    }
                });
                break;
            }

            case StartBoosterType.ColorDestroyer:
                // Color destroyer and power pieces run only if the board can place a booster.
                // There is no used callback, so consumption follows the animation.
                if (board.IsPossibleToPlaceBooster())
                {
                    var boosterAnim = CreateBoosterAnimation(ColorDestroyerBoosterPrefab);
                    yield return boosterAnim.Animate(this);

                    if (consumeInventory)
                    {
                        ConsumeBooster(id, saveToUserCareManager);
                    }
                }
                break;

            case StartBoosterType.PowerPieces:
                if (board.IsPossibleToPlaceBooster())
                {
                    var boosterAnim = CreateBoosterAnimation(PowerPiecesBoosterPrefab);
                    yield return boosterAnim.Animate(this);
                    if (consumeInventory)
                    {
                        ConsumeBooster(id, saveToUserCareManager);
                    }
                }
                break;
        }

        // Tutorial and selection state is reset however the activation ended, and the attention
        // pulses are recomputed.
        tutorialBoosterType = StartBoosterType.None;
        selectedBoosterButton = StartBoosterType.None;
        BoosterButtonExtraAttentionUpdate();
    }

    private void OnInGameBoosterUsed()
    {
        InGameBoosterUsed?.Invoke();
    }

    private void ClearBoosterButtonAttention(StartBoosterType startBoosterType, TutorialDismissType tutorialDismissType)
    {
        // Clears attention without hiding plus and amount, then advances the tutorial step if it
        // waits for this booster.
        SetBoosterButtonAttention(startBoosterType, false, false);

        if (board.IsCurrentTutorialStep(tutorialDismissType))
        {
            board.ApplyTutorialStep();
        }
    }

    private void BoosterButtonExtraAttentionUpdate()
    {
        // Once the goal is reached, the extra-attention pulse is switched off on every unlocked
        // button.
        if (levelSession.HasReachedGoal)
        {
            foreach (var buttonInst in activeBoosterButtons)
            {
                var button = buttonInst.GetInstance<StartBoosterButton>();
                if (button.Unlocked)
                {
                    button.SetExtraAttention(false);
                }
            }

            return;
        }

        foreach (var buttonInst in activeBoosterButtons)
        {
            var button = buttonInst.GetInstance<StartBoosterButton>();
            if (!button.Unlocked)
            {
                continue;
            }

            // Radius destroyer pulses near the end of a level close to its goal. With a
            // jumper-monster goal of 10, progress 7 and 2 moves left, 3 remain (under 4), so it
            // pulses. Points and CollectPieces goals leave its state unchanged.
            if (button.BoosterId == StartBoosterType.RadiusDestroyer)
            {
                switch (levelSession.Level.goalType)
                {
                    case GoalType.Points:
                        break;
                    case GoalType.RemoveWaffles:
                        button.SetExtraAttention(levelSession.MovesLeft <= 3 && levelSession.GoalProgressFraction() > 0.9f);
                        break;
                    case GoalType.RemoveJumperMonsters:
                        {
                            button.SetExtraAttention(levelSession.MovesLeft <= 3 && (levelSession.GoalAmount - levelSession.GoalProgress < 4));
                            break;
                        }
                    case GoalType.CollectDropPieces:
                        button.SetExtraAttention(levelSession.MovesLeft <= 3 && 
                            (levelSession.GoalAmount - levelSession.GoalProgress == 1 && board.CheckIfCriticalPointIsMet(PieceType.DropPiece, 3)));
                        break;

                    case GoalType.FreePieces:
                        button.SetExtraAttention(levelSession.MovesLeft <= 3 && 
                            (levelSession.GoalAmount - levelSession.GoalProgress == 1 && board.CheckIfCriticalPointIsMet(PieceType.FrozenPiece, 5)));
                        break;
                    case GoalType.CollectPieces:
                        break;
                    case GoalType.ConnectPowerPieces:
                    case GoalType.HitPowerPieceByOtherPowerPiece:
                        button.SetExtraAttention(levelSession.MovesLeft <= 3 && levelSession.GoalAmount - levelSession.GoalProgress < 3);
                        break;
                }
            }
            else if (button.BoosterId == StartBoosterType.ExtraMoves)
            {
                // Extra moves pulses when more work is left. With the same goal of 10 and 2 moves
                // left, progress 5 leaves 5 (over 4), so it pulses, but progress 7 does not.
                // Power-piece goals leave its state unchanged.
                switch (levelSession.Level.goalType)
                {
                    case GoalType.Points:
                        button.SetExtraAttention(levelSession.MovesLeft <= 2 && levelSession.GoalProgressFraction() > 0.9f);
                        break;
                    case GoalType.RemoveWaffles:
                        button.SetExtraAttention(levelSession.MovesLeft <= 2 && levelSession.GoalProgressFraction() > 0.9f);
                        break;
                    case GoalType.RemoveJumperMonsters:
                        {
                            button.SetExtraAttention(levelSession.MovesLeft <= 2 && (levelSession.GoalAmount - levelSession.GoalProgress > 4));
                            break;
                        }
                    case GoalType.CollectDropPieces:
                        button.SetExtraAttention(levelSession.MovesLeft <= 3 && (levelSession.GoalAmount - levelSession.GoalProgress > 1 || !board.CheckIfCriticalPointIsMet(PieceType.DropPiece, 3)));
                        break;

                    case GoalType.FreePieces:
                        button.SetExtraAttention(levelSession.MovesLeft <= 3 && (levelSession.GoalAmount - levelSession.GoalProgress > 1 || !board.CheckIfCriticalPointIsMet(PieceType.FrozenPiece, 5)));
                        break;
                    case GoalType.CollectPieces:
                        button.SetExtraAttention(levelSession.MovesLeft <= 2);
                        break;
                    case GoalType.ConnectPowerPieces:
                    case GoalType.HitPowerPieceByOtherPowerPiece:
                        break;
                }
            }
        }
    }
    #endregion

    #region Event Handlers

    private IEnumerator GoalAchieved()
    {
        // Input stays blocked for the win sequence: victory animation, the Level Complete
        // slide-in, then remaining power bees.
        UICamera.DisableInput();

        yield return board.PlayVictoryAnimation();

        var completeVS = UIViewManager.Instance.ShowView<InfoSlideInView>(L.Get("Level Complete"));
        yield return completeVS.WaitForClose();

        yield return ResolveRemainingPowerBees();

        Analytics.Instance.LogDebugScreenOrientation();
        Analytics.Instance.LogLevelCompletedBeforeAftermath(data.levelIndex, levelSession.Points, data.levelType);

        // The moves left are recorded before the aftermath spends them.
        levelSession.SetMovesLeftBeforeAftermath();

        if (data.showLevelAftermath && levelSession.Level.enableAftermath)
        {
            // The aftermath runs only when both flags allow it and some moves remain or at least
            // one second is left. Input is enabled only while its view is open.
            if (levelSession.MovesLeft > 0 || levelSession.SecondsLeft >= 1.0f)
            {
                gameEventManager.Emit(GameEventType.StartSpawnSnacktimeBonus);

                Sounds.spawnSnacktimeBonus.Play();
                var aftermathVS = UIViewManager.Instance.ShowView<AfterMathView>(L.Get("Snacktime!"));

                gameplayMusicController.PlayAfterMathMusic(levelSession.Level.goalType);
                UICamera.EnableInput();

                yield return aftermathVS.WaitForClose();

                UICamera.DisableInput();

                yield return board.ResolveAfterMath();
            }
        }

        Analytics.Instance.LogLevelCompleted(levelSession);
        // The state becomes Completed before Close, which stops ScreenSizeChanged from toggling
        // the bars during the outro.
        levelSession.SetState(LevelSession.SessionState.Completed);

        GotoResultView();

        var result = new GameResult
        {
            GameResultType = GameResult.ResultType.Won,
            points = levelSession.Points,
            stars = levelSession.StarsAchieved,
            anyMoveMade = levelSession.HasUsedAnyMoves
        };

        ManagerRepository.Get<UserCareManager>().ClearSavedItems();

        Close(result);
        UICamera.EnableInput();
    }

    private bool ShouldShowSpecialContinueOffer()
    {
        // Asks the special-continue manager whether the special offer applies to this level.
        return ManagerRepository.Get<SpecialContinueManager>().IsAvailable(data);
    }

    private IEnumerator HandleLevelFailed(LevelSession.SessionState state)
    {
        // NoMovesAvailable skips every offer and goes straight to game over.
        var result = gameOverState.GameOver;

        var shopItemType = ShopItemType.ResetBombs;

        // BombsTimedOut offers a bomb reset and NoMoreMoves a continue, each in its special form
        // when available. Any other state keeps ResetBombs and shows the plain continue view.
        if (state != LevelSession.SessionState.NoMovesAvailable)
        {
            switch (state)
            {
                case LevelSession.SessionState.BombsTimedOut:
                {
                    shopItemType = ShouldShowSpecialContinueOffer() ? ShopItemType.SpecialResetBombs : ShopItemType.ResetBombs;

                    break;
                }

                case LevelSession.SessionState.NoMoreMoves:
                {
                    shopItemType = ShouldShowSpecialContinueOffer() ? ShopItemType.SpecialContinue : ShopItemType.Continue;

                    break;
                }
            }

            if (shopItemType == ShopItemType.SpecialContinue || shopItemType == ShopItemType.SpecialResetBombs)
            {
                var vs = UIViewManager.Instance.ShowView<PurchaseSpecialContinueView>(shopItemType);
                yield return vs.WaitForClose();
                // The purchase view's closing result is cast back to gameOverState. GameOver ends
                // the level, and either continue type resumes it.
                result = (gameOverState)vs.ClosingResult;
            }
            else
            {
                var vs = UIViewManager.Instance.ShowView<PurchaseContinueView>(shopItemType);
                yield return vs.WaitForClose();
                result = (gameOverState)vs.ClosingResult;
            }
        }

        if (result == gameOverState.GameOver)
        {
            HandleGameOver();
        }
        else
        {
            yield return HandleContinuePurchased(result, shopItemType);
        }
    }

    private void HandleGameOver()
    {
        // Stops board resolving and hides the bottom bar. It then ends the session as Lost, logs,
        // clears saved user-care items and closes with the result.
        var result = new GameResult {GameResultType = GameResult.ResultType.Lost};

        board.CancelResolving();
        activeBottomBar.SetActive(false);

        EndSession(result);

        Analytics.Instance.LogDebugScreenOrientation();
        Analytics.Instance.LogLevelFailed(levelSession);

        ManagerRepository.Get<UserCareManager>().ClearSavedItems();

        Close(result);
    }

    private IEnumerator HandleContinuePurchased(gameOverState gameOverState, ShopItemType shopItemType)
    {
        // Bomb-reset purchases reset the timers and return the session to Playing before the
        // continue is recorded.
        if (shopItemType == ShopItemType.ResetBombs ||
            shopItemType == ShopItemType.SpecialResetBombs)
        {
            board.ResetBombTimers();
            levelSession.SetState(LevelSession.SessionState.Playing);
        }

        levelSession.UseContinue(gameOverState == gameOverState.GameContinueSpecial);

        // The continue runs through the extra-moves animation without waiting for input. A special
        // continue adds a piece painter that leaves inventory untouched.
        yield return ActivateGameBooster(StartBoosterType.Continue, false, false);
        if (gameOverState == gameOverState.GameContinueSpecial)
        {
            yield return ActivateGameBooster(StartBoosterType.PiecePainter, false, false, false, false);
        }

        gameEventManager.Emit(GameEventType.ContinuePurchasedInSession);
    }

    private void GotoMapView()
    {
        // Quitting hides both active bars and closes with a Quit result, which makes AnimateOut
        // skip its animation.
        board.CancelResolving();
        activeScoreBar.SetActive(false);
        activeBottomBar.SetActive(false);

        var result = new GameResult
        {
            GameResultType = GameResult.ResultType.Quit,
            anyMoveMade = levelSession.HasUsedAnyMoves
        };

        ManagerRepository.Get<UserCareManager>().ClearSavedItems();

        Close(result);
    }

    /// <summary>
    /// Only cancels resolving. GoalAchieved closes the view itself after calling this.
    /// </summary>
    private void GotoResultView()
    {
        if(board != null)
        {
            board.CancelResolving();
        }
    }

    private void SettingsButtonClicked(UIEvent e)
    {
        // Ignored once the goal is reached or while the board is busy.
        if (levelSession.HasReachedGoal) return;
        if (board.IsResolving || board.IsTouching || board.IsWaitingForBoosterAcceptance) return;

        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        FiberCtrl.Pool.Run(ShowSettingsViewCr());
    }

    private IEnumerator ShowSettingsViewCr()
    {
        var settingsVS = UIViewManager.Instance.ShowView<PauseMenuView>(data);
        yield return settingsVS.WaitForClose();
        // A closing result of 0 returns to the level. Otherwise the player may still cancel at the
        // hot-streak warning, where a result of 1 also returns.
        if ((int)settingsVS.ClosingResult == 0)
        {
            yield break;
        }

        if (HotStreakCanLoseProgress())
        {
            var ctaQuitVS = UIViewManager.Instance.ShowView<MessageBoxView>(
                HotStreakLocalizationData.LevelAbandonTitleText(),
                HotStreakLocalizationData.LevelAbandonDescriptionText(),
                L.Get("Quit"),
                L.Get("Cancel"));
            yield return ctaQuitVS.WaitForClose();
            if ((int)ctaQuitVS.ClosingResult == 1)
            {
                yield break;
            }
        }

        Analytics.Instance.LogLevelAbandoned(levelSession);
        // EndSession without a result does not call levelSession.End before the view closes as
        // Quit.
        EndSession();
        GotoMapView();
    }

    private bool HotStreakCanLoseProgress()
    {
        // Progress can be lost only on a normal level after a move has been made, with an active
        // hot streak whose progress is above 0.
        if (!ManagerRepository.Get<LevelSession>().HasUsedAnyMoves || !data.levelProxy.IsNormalLevel())
        {
            return false;
        }
        var hotStreakManager = FeatureManager.GetFeatureHandler<HotStreakManager>();
        return hotStreakManager.IsHotStreakActive && hotStreakManager.Progress > 0;
    }

    private void BoosterButtonClicked(UIEvent e)
    {
        if (IsClosing) return;

        // A tap while a bomb target or an extra-moves choice is pending cancels that mode instead
        // of starting another booster.
        if (board.IsSelectingCellToBomb)
        {
            board.IsSelectingCellToBomb = false;
            return;
        }

        if (board.IsDecidingForExtraMoves)
        {
            board.IsDecidingForExtraMoves = false;
            return;
        }

        if (board.IsResolving) return;

        // A tap during a tutorial step completes it, unless the step is a connect-all, which
        // ignores the tap.
        if (board.IsCurrentTutorialStep())
        {
            // Ignore tap if we're performing a connect-all as a part of a tutorial
            if (board.IsCurrentTutorialStep(TutorialDismissType.ConnectAll))
            {
                return;
            }

            HandleTutorialStepCompleted(null);
        }

        var button = e.sender.GetComponent<StartBoosterButton>();

        // Both highlights are cleared before the button is checked, so even a locked or empty
        // button removes them.
        SetBoosterButtonAttention(StartBoosterType.RadiusDestroyer, false, false);
        SetBoosterButtonAttention(StartBoosterType.ExtraMoves, false, false);

        if (!button.Unlocked || button.BoosterId == StartBoosterType.None)
        {
            return;
        }

        if (allowTutorialBooster)
        {
            allowTutorialBooster = false;
            FiberCtrl.Pool.Run(ActivateGameBooster(button.BoosterId, false, true));
            return;
        }

        // With no boosters left the buy flow runs, and it goes on to use the booster only after a
        // purchase.
        if (ManagerRepository.Get<BoostManager>().GetNumberOfBoosters(button.BoosterId) <= 0)
        {
            animationFiber.Start(BuyBooster(button));
        }
        else
        {
            animationFiber.Start(UseBooster(button));
        }
    }

    private IEnumerator UseBooster(StartBoosterButton button)
    {
        // Refreshes other buttons with the same booster that come before the clicked one in each
        // list. Each loop stops when it reaches the clicked button.
        foreach (var buttonInst in boosterButtons)
        {
            var boosterButton = buttonInst.GetInstance<StartBoosterButton>();
            if (boosterButton == button)
            {
                break;
            }

            if (boosterButton.BoosterId == button.BoosterId)
            {
                boosterButton.UpdateUI();
            }
        }

        foreach (var buttonInst in boosterButtonsLandscape)
        {
            var boosterButton = buttonInst.GetInstance<StartBoosterButton>();
            if (boosterButton == button)
            {
                break;
            }

            if (boosterButton.BoosterId == button.BoosterId)
            {
                boosterButton.UpdateUI();
            }
        }

        // The in-game usage count rises before the activation, which waits for player input and
        // saves to the user-care manager.
        levelSession.InGameBoostersUsed++;
        button.UpdateUI();
        yield return ActivateGameBooster(button.BoosterId, true, true);
    }

    private IEnumerator BuyBooster(StartBoosterButton boostButton)
    {
        var analyticsData = new CoinShopDataForAnalytics
        {
            location = CoinShopLaunchLocation.InGame,
            levelId = levelSession.LevelId,
            isGateLevel = data.levelType == GameFlow.LevelType.Gate
        };

        ShopItem item = ManagerRepository.Get<ShopManager>().GetShopItemFromBoosterType(boostButton.BoosterId);
        var vs = UIViewManager.Instance.ShowView<PurchaseProgressView>(item, analyticsData);
        yield return vs.WaitForClose();

        // A closing result of 1 means the purchase went through, and the booster is used at once.
        if ((int) vs.ClosingResult == 1)
        {
            yield return UseBooster(boostButton);
        }
    }

    public void SetBoosterMessageText(string messageText)
    {
        // Both labels get the localized text, so a rotation keeps the message.
        boosterMessageLabelPortrait.text = L.Get(messageText);
        boosterMessageLabelLandscape.text = L.Get(messageText);
    }

    /// <summary>
    /// Exposes the controller shared with the collect rows and the board.
    /// </summary>
    public CollectedObjectiveController CollectedObjectiveController
    {
        get
        {
            return collectedObjectiveController;
        }
    }

    #endregion
    #region Helper Methods

    private void SetGameMusic(GoalType goalType)
    {
        // Daily quest levels use their own background track, and other levels take gameplay music
        // by goal type.
        if (data.levelType == GameFlow.LevelType.DailyQuest)
        {
            ManagerRepository.Get<GameMusicManager>().SetBackgroundMusic(Sounds.GameplayMusicDailyQuest);
        }
        else
        {
            gameplayMusicController.PlayGameplayMusic(goalType);
        }
    }

    private IEnumerator FanfareAndMusicFlow(GoalType goalType)
    {
        // Waits for the objective music to end before switching to gameplay music.
        yield return gameplayMusicController.PlayObjectiveMusicAndWait(goalType);
        SetGameMusic(goalType);
    }

    #endregion
    /// <summary>
    /// Closing results of the continue views. GameOver ends the level, and GameContinueSpecial also
    /// adds a piece painter and records a special continue.
    /// </summary>
    private enum gameOverState
    {
        GameOver,
        GameContinue,
        GameContinueSpecial
    }
}
