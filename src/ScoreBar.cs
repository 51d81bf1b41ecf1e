/*
 * Keeps the level's top bar in step with the LevelSession. Initialize subscribes to
 * GameEventManager once, replaces any previous goal widget with a new one from CreateGoalWidget,
 * and refreshes the bar. HandleGameEvent calls UpdateUI on score, move and board events. On events
 * that remove something, it also passes the event context to the goal widget so the widget can
 * animate its progress. UpdateUI does nothing until Initialize has set the session and the session
 * has a level. OnDestroy stops the flash fiber and removes the subscription.
 */
using System.Collections;
using Fibers;
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// The bar above the board: moves (or seconds) left, the score with its star marks, and the
/// level's goal widget. It follows the session through the game events.
/// </summary>
public class ScoreBar : MonoBehaviour
{
    public enum ScoreBarOrientation
    {
        Portrait,
        Landscape
    }

    [SerializeField] private ScoreBarOrientation orientation;
    /// <summary>
    /// Unlike the other serialized references, this one is used without a null check by MovesPivot,
    /// UpdateUI and the flash, so it must always be assigned.
    /// </summary>
    public UILabel movesLabel;
    [SerializeField] private UILabel scoreLabel;
    [SerializeField] private ProgressBar scoreProgress;
    [SerializeField] private GameObject[] stars = new GameObject[0];
    [SerializeField] private Transform goalPivot;
    [SerializeField] private GameObject scorebarAnimationPivot;
    [SerializeField] private Transform movesPivot;

    private LevelGoalBase goal;
    private LevelSession session;
    private GameEventManager gameEventManager;
    private readonly Fiber flashFiber = new Fiber();

    /// <summary>
    /// Where added moves fly to: the moves counter.
    /// </summary>
    public Transform MovesPivot
    {
        // Falls back to the moves label itself when no separate pivot is assigned.
        get { return movesPivot != null ? movesPivot : movesLabel.transform; }
    }

    /// <summary>
    /// Sets the bar up for the level: a goal widget from the goals database (the general one when
    /// the goal has none) and the current numbers.
    /// </summary>
    public void Initialize(Level level)
    {
        session = ManagerRepository.Get<LevelSession>();
        // Subscribes only on the first Initialize, so a later level does not add the handler a
        // second time.
        if (gameEventManager == null)
        {
            gameEventManager = ManagerRepository.Get<GameEventManager>();
            gameEventManager.OnGameEvent += HandleGameEvent;
        }

        // Each Initialize destroys the previous level's widget before building the new one.
        if (goal != null)
        {
            Destroy(goal.gameObject);
            goal = null;
        }
        goal = CreateGoalWidget(level.goalType, goalPivot != null ? goalPivot : transform);
        if (goal != null)
        {
            goal.gameObject.SetLayerRecursively(gameObject.layer);
            goal.InitAsGameGoal(orientation);
        }
        UpdateUI();
    }

    /// <summary>
    /// The goal widget for the goal type: its prefab from the goals database, or the general one,
    /// or a plain item-removal widget when the database has neither.
    /// </summary>
    public static LevelGoalBase CreateGoalWidget(GoalType goalType, Transform parent)
    {
        GoalsDatabase goals = Database.GoalsDatabase;
        GameObject prefab = null;
        if (goals != null)
        {
            // The goal type's integer value is compared with the prefab list's count before the
            // lookup, so a type beyond the end of the list is never asked for.
            if (goals.goalPrefabs != null && (int)goalType < goals.goalPrefabs.Count)
            {
                prefab = goals.GetGoalPrefabForGoalType(goalType);
            }
            // A prefab without a LevelGoalBase component counts as no prefab, and the general one
            // is used instead.
            if (prefab == null || prefab.GetComponent<LevelGoalBase>() == null)
            {
                prefab = goals.generalGoalPrefab;
            }
        }
        LevelGoalBase widget;
        // Checked again because generalGoalPrefab may itself be null or lack the component.
        if (prefab != null && prefab.GetComponent<LevelGoalBase>() != null)
        {
            GameObject instance = Instantiate(prefab);
            instance.transform.SetParent(parent, false);
            instance.SetActive(true);
            widget = instance.GetComponent<LevelGoalBase>();
        }
        else
        {
            // As a last resort a GoalRemoveItem is created at runtime, so this method always
            // returns a widget.
            widget = (LevelGoalBase)UnityEngine.Prefab.Create(typeof(GoalRemoveItem), "Goal", parent);
            widget.gameObject.SetActive(true);
        }
        return widget;
    }

    void OnDestroy()
    {
        flashFiber.Terminate();
        if (gameEventManager != null)
        {
            gameEventManager.OnGameEvent -= HandleGameEvent;
        }
    }

    public GameObject GetScorebarAnimationPivot()
    {
        if (goal != null && goal.animationPivot != null)
        {
            return goal.animationPivot;
        }
        // The order of preference is the goal widget's pivot, then this bar's own pivot, then the
        // bar's GameObject.
        return scorebarAnimationPivot != null ? scorebarAnimationPivot : gameObject;
    }

    public void UpdateUI()
    {
        if (session == null || session.Level == null)
        {
            return;
        }
        Level level = session.Level;
        // Time limits show whole seconds rounded up. For example, 4.2 seconds left shows 5, so 0
        // appears only when no time at all remains.
        movesLabel.text = level.limitType == LimitType.Time ? Mathf.CeilToInt(session.SecondsLeft).ToString() : session.MovesLeft.ToString();
        if (scoreLabel != null)
        {
            scoreLabel.text = L.FormatNumber(session.Points);
        }
        int[] thresholds = level.starThresholds;
        // Progress is measured against the last threshold. With thresholds {1000, 2000, 3000} and
        // 1500 points the bar shows 0.5, and it stays at 1 beyond 3000. A last threshold of zero
        // or below leaves the bar as it was, which avoids dividing by zero.
        if (scoreProgress != null && thresholds != null && thresholds.Length > 0 && thresholds[thresholds.Length - 1] > 0)
        {
            scoreProgress.Progress = Mathf.Clamp01((float)session.Points / thresholds[thresholds.Length - 1]);
        }
        int starsAchieved = session.StarsAchieved;
        for (int i = 0; i < stars.Length; i++)
        {
            if (stars[i] != null)
            {
                // Stars light up in order. With StarsAchieved at 2, stars 0 and 1 show and the
                // rest hide.
                stars[i].SetActive(i < starsAchieved);
            }
        }
        if (goal != null)
        {
            goal.UpdateUI();
        }
    }

    /// <summary>
    /// Pulses the moves counter, as when moves are added.
    /// </summary>
    public void FlashMoves()
    {
        flashFiber.Start(FlashMovesCr());
    }

    private IEnumerator FlashMovesCr()
    {
        Transform movesTransform = movesLabel.transform;
        // Registers a reset of the scale to one for when this fiber exits, so that the label is
        // not left enlarged.
        yield return new Fiber.OnExit(() => movesTransform.localScale = Vector3.one);
        // Grows to 1.4 times its size in 0.1 s, then shrinks back in 0.15 s.
        yield return FiberAnimation.ScaleTransform(movesTransform, Vector3.one, Vector3.one * 1.4f, null, 0.1f);
        yield return FiberAnimation.ScaleTransform(movesTransform, Vector3.one * 1.4f, Vector3.one, null, 0.15f);
    }

    private void HandleGameEvent(GameEvent e)
    {
        switch (e.type)
        {
            case GameEventType.Score:
            case GameEventType.Points:
            case GameEventType.MoveMade:
            case GameEventType.Move:
            case GameEventType.BoardUpdated:
                UpdateUI();
                break;
            case GameEventType.PieceCleared:
            case GameEventType.HoneyRemoved:
            case GameEventType.RemoveSpider:
            case GameEventType.RemoveGolem:
            case GameEventType.RemoveSlug:
            case GameEventType.BusyBeeCascadedFive:
            case GameEventType.BusyBeeCascadedWithabusyBee:
                UpdateUI();
                // The widget's progress animation only starts while the bar is active in the
                // hierarchy. The counts still update when it is not.
                if (goal != null && gameObject.activeInHierarchy)
                {
                    goal.AnimateProgress(e.context);
                }
                break;
        }
    }
}
