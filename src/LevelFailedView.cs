using UnityEngine;

/// <summary>
/// Shown after a lost level outside the main map (parameters[0] is the flow's
/// GameFlow.LevelFlowParameters). Closes with a LevelResultAction: leaving (Back, also named Close
/// and Dismiss by the flows) or Replay.
/// </summary>
public class LevelFailedView : UIView
{
	public enum LevelResultAction
	{
		Back = 0,
		Replay = 1,
		Close = Back,
		Dismiss = Back
	}

	public UILabel title;

	protected override void ViewLoad(object[] parameters)
	{
		// parameters[0] must be the flow's parameters, or the cast throws.
		GameFlow.LevelFlowParameters data = (GameFlow.LevelFlowParameters)parameters[0];
		title.text = !string.IsNullOrEmpty(data.titleText) ? data.titleText : L.Get("Level Failed");
	}

	private void DismissClicked(UIEvent e)
	{
		Close(LevelResultAction.Back);
	}

	private void RetryButtonClicked(UIEvent e)
	{
		Close(LevelResultAction.Replay);
	}
}
