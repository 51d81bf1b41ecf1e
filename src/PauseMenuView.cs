/*
 * Fills the labels from parameter 0 and the current LevelSession when loaded; escape, resume and
 * quit then each close the view, and each checks IsClosing first so only the first close request
 * counts.
 */
using UnityEngine;

/// <summary>
/// The pause menu during a level (parameter 0: the level's GameFlow.LevelFlowParameters). Closes
/// with 0 to go on playing and 1 to quit the level.
/// </summary>
public class PauseMenuView : UIView
{
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel goalLabel;

    protected override void ViewLoad(object[] parameters)
    {
        var data = parameters != null && parameters.Length > 0 ? parameters[0] as GameFlow.LevelFlowParameters : null;
        // A missing parameter, or one that isn't LevelFlowParameters, falls back to the localized
        // "Paused" title.
        titleLabel.text = data != null ? data.titleText : L.Get("Paused");
        var session = VelviNia.Foundation.ManagerRepository.Get<LevelSession>();
        // With no level loaded, goalLabel keeps its prefab text.
        if (session.Level != null)
        {
            goalLabel.text = string.Format(Database.GoalsDatabase.GetTextForGoalType(session.Level.goalType), session.GoalAmount);
        }
    }

    void Update()
    {
        // Escape acts like resume (result 0), but only when UIViewManager says the key is
        // available for this view's layer.
        if (!IsClosing && UIViewManager.Instance.IsEscapeKeyDownAndAvailable(gameObject.layer))
        {
            Close(0);
        }
    }

    protected void ResumeClicked(UIEvent e)
    {
        if (!IsClosing)
        {
            Close(0);
        }
    }

    protected void QuitClicked(UIEvent e)
    {
        if (!IsClosing)
        {
            Close(1);
        }
    }
}
