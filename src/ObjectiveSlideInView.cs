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
        objectiveLabel.text = string.Format(Database.GoalsDatabase.GetTextForGoalType(session.Level.goalType), session.GoalAmount);
        goal = ScoreBar.CreateGoalWidget(session.Level.goalType, goalPivot != null ? goalPivot : transform);
        if (goal != null)
        {
            goal.gameObject.SetLayerRecursively(gameObject.layer);
            goal.InitAsObjective();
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
