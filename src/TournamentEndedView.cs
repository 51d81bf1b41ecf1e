/*
 * Shows an expired tournament's outcome while its result is fetched. Loading fills the rank label
 * and icon and starts a fiber running UpdateState, which shows the claim pivot when the result is
 * ready, or the loading pivot while the cloud manager updates and then claim or loading-failed.
 * Retry restarts that fiber; disappearing terminates it. Claiming, an invalid tournament and an
 * unexpectedly un-ended one close with 1, the close button with 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Fibers;
using VelviNia.Foundation;

// A tournament has just expired. Waits for the result and then proceeds
public class TournamentEndedView : UIView
{
    [SerializeField]
    private UILabel rankName;

    [SerializeField]
    private UISprite rankIcon;

    [SerializeField]
    private GameObject claimPivot;

    [SerializeField]
    private GameObject loadingPivot;

    [SerializeField]
    private GameObject loadingFailedPivot;

	[SerializeField]
	private List<UIFontStyle> rankFontStyles;

	private TournamentRank rank = TournamentRank.Bronze;
    private Fiber updateFiber = new Fiber();

	protected override void ViewLoad(object[] parameters)
	{
		var manager = ManagerRepository.Get<TournamentManager>();
        rank = manager.GetCurrentRank();
        updateFiber.Start(UpdateState());

        rankName.text = manager.GetRankAsString(rank);
        rankIcon.SpriteName = manager.GetRankMedalSpriteName(rank);
	}

    protected override void ViewWillAppear()
    {
		// Picks a style whose name contains the rank's enum name, such as Bronze; with no match
		// the label keeps its current style.
		var fontStyle = rankFontStyles.Find(f => f.name.Contains(rank.ToString()));
	    if (fontStyle)
		{
			rankName.fontStyle = fontStyle;
		}
	}

    protected override void ViewWillDisappear()
    {
        updateFiber.Terminate();
    }

	public void EnablePivot (GameObject pivot)
    {
        // Only the pivot passed in is shown; passing any other object hides all three.
        claimPivot.SetActive(pivot == claimPivot);
        loadingPivot.SetActive(pivot == loadingPivot);
        loadingFailedPivot.SetActive(pivot == loadingFailedPivot);
    }

    private IEnumerator UpdateState ()
    {
        var manager = ManagerRepository.Get<TournamentCloudManager>();
        // If the result is not ready and the tournament has not ended, the coroutine ends without
        // changing any pivot.
        if (manager.IsTournamentResultReady)
        {
            EnablePivot(claimPivot);
        }
        else if (manager.TournamentEnded)
        {
            EnablePivot(loadingPivot);
            // The fiber waits for the cloud update before re-checking validity, end state and
            // result readiness.
            yield return manager.Update();
            if (!manager.TournamentValid)
            {
                // The tournament is no longer valid. Nothing to handle here
                Close(1);
            }
            else if (!manager.TournamentEnded)
            {
                // Serious logical error. The time has reversed?
                yield return UIViewManager.Instance.ShowView<MessageBoxView> (new object[]
                {
                    L._("Unexpected Time Travelling"),
                    L._("Sorry, it looks like the time has jumped and the tournament had not actually ended!"),
                    L._("Ok"),
                    null,
                    "Placement_icon",
                }).WaitForClose();
                Close(1);
            }
            else if (manager.IsTournamentResultReady)
            {
                EnablePivot(claimPivot);
            }
            else
            {
                EnablePivot(loadingFailedPivot);
            }
        }
    }

    private void RetryClicked (UIEvent e)
    {
        updateFiber.Start(UpdateState());
    }

	private void ClaimnButtonClicked (UIEvent e)
    {
        Close(1);
	}

	private void CloseButtonClicked (UIEvent e)
	{
		Close(0);
	}
}
