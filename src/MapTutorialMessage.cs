/*
 * Shows a list of map tutorial steps one at a time. ViewLoad takes the step list from its first
 * parameter when given and shows the first step. Each dismissal hides the view and runs the stored
 * callback, HandleTutorialClicked, which shows the next step or closes the view after the last
 * one. tutorialIndex always points at the step to show next.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapTutorialMessage : UIView
{
	#region Inspector.

	[SerializeField] protected Transform messagePivot;
	[SerializeField] protected UILabel tapToContinue;
	[SerializeField] protected UILabel label;

	[SerializeField] protected GameObject blockBackground;

	#endregion

	public List<MapTutorialStep> tutorial;
	protected int tutorialIndex;
	protected MapTutorialStep step;
	protected System.Action dismissCallback;
	
	protected override void ViewLoad(object[] parameters)
	{
		if (parameters.Length > 0)
		{
			tutorial = (List<MapTutorialStep>) parameters[0];
		}
		// Needs at least one step. After this call the index is 1, pointing at the second step.
		ChangeStep(tutorial[0], HandleTutorialClicked);
		tutorialIndex++;
	}

	protected virtual void ChangeStep(MapTutorialStep step, System.Action dismissCallback)
	{
		gameObject.SetActive(true);
		this.step = step; this.dismissCallback = dismissCallback;

		// Update message.
		label.text = L.Get(step.message);
		tapToContinue.gameObject.SetActive(step.dismissType == TutorialDismissType.TapToContinue);

		// Use a background blocker unless every item has to be connected.
		blockBackground.SetActive(step.dismissType != TutorialDismissType.ConnectAll);
	}

	protected void HandleTutorialClicked()
	{
		// With three steps, clicks show indexes 1 and 2, and the third click closes the view.
		if (tutorial.Count > tutorialIndex)
		{
			ResizeBackgroundBlocker(this.GetElement().transform.position);
			ChangeStep(tutorial[tutorialIndex], HandleTutorialClicked);
			tutorialIndex++;
		}
		else
		{
			Close();
		}
	}

	protected virtual void Close()
	{
		Close(0);
	}
	
	// Call this after changing the size of the board.
	public void ResizeBackgroundBlocker(Vector2 boardCenter)
	{
		blockBackground.GetElement().SetSizeAndDoLayout(this.GetElement().Size);

		// Also update the message.
		var pos = messagePivot.position;
		// Only the x position follows the board center.
		pos.x = boardCenter.x;
		messagePivot.position = pos;
	}

	public void Completed(global::TutorialStep step)
	{

	}

	protected void Dismissed(UIEvent e)
	{
		// Booster-use steps ignore this dismissal, so the view stays open and the callback is not
		// run.
		if (step.dismissType == TutorialDismissType.UseBoosterBomb ||
			step.dismissType == TutorialDismissType.UseBoosterExtraMoves) return;

		gameObject.SetActive(false);

		if (dismissCallback != null)
		{
			dismissCallback();
		}
	}
}

[System.Serializable]
public class MapTutorialStep
{
	public string message = "<Tutorial Message>";
	public TutorialDismissType dismissType;
	public List<GameObject> maskObjects;
}
