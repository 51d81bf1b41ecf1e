using System.Collections;
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// The level's objective at its start: the title, the goal text with its amount and the goal
/// widget playing its objective animation. Closes by itself after a moment or on a tap.
/// Parameter 0 is the GameFlow.LevelFlowParameters of the level.
/// </summary>
public class ObjectiveSlideInView : UIView
{
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel objectiveLabel;
    [SerializeField] private Transform goalPivot;
    [SerializeField] private float showSeconds = 2f;

    private LevelGoalBase goal;

    protected override void ViewLoad(object[] parameters)
    {
        var data = parameters != null && parameters.Length > 0 ? parameters[0] as GameFlow.LevelFlowParameters : null;
        LevelSession session = ManagerRepository.Get<LevelSession>();
        titleLabel.text = data != null ? data.titleText : string.Empty;
        objectiveLabel.text = string.Format(GetGoalText(session.Level.goalType), session.GoalAmount);
        goal = ScoreBar.CreateGoalWidget(session.Level.goalType, goalPivot != null ? goalPivot : transform);
        if (goal != null)
        {
            goal.gameObject.SetLayerRecursively(gameObject.layer);
            goal.InitAsObjective();
        }
    }

    /// <summary>
    /// The goal's text from the goals database, or a plain one when the database has none.
    /// </summary>
    public static string GetGoalText(GoalType goalType)
    {
        GoalsDatabase goals = Database.GoalsDatabase;
        if (goals != null && goals.textsForGoal != null && (int)goalType < goals.textsForGoal.Count)
        {
            return goals.GetTextForGoalType(goalType);
        }
        switch (goalType)
        {
            case GoalType.RemoveWaffles: return L.Get("Clear {0} waffles");
            case GoalType.RemoveJumperMonsters: return L.Get("Catch {0} monsters");
            case GoalType.CollectDropPieces: return L.Get("Bring down {0} lasagnas");
            case GoalType.FreePieces: return L.Get("Free {0} pieces");
            case GoalType.CollectPieces: return L.Get("Collect {0} pieces");
            case GoalType.ConnectPowerPieces: return L.Get("Connect power pieces {0} times");
            case GoalType.HitPowerPieceByOtherPowerPiece: return L.Get("Hit power pieces with power pieces {0} times");
            default: return L.Get("Score {0} points");
        }
    }

    protected override void ViewDidAppear()
    {
        if (goal != null)
        {
            goal.PlayObjectiveAnimation();
        }
        StartCoroutine(CloseAfterDelay());
    }

    private IEnumerator CloseAfterDelay()
    {
        yield return new WaitForSeconds(showSeconds);
        if (!IsClosing)
        {
            Close(0);
        }
    }

    protected void ContinueClicked(UIEvent e)
    {
        if (!IsClosing)
        {
            Close(0);
        }
    }
}
