/*
 * Reward view shown for a completed challenge set. Its description numbers the set as CurrentSetId
 * + 1, so set id 0 reads as #1. Claiming disables the button and plays the opening animation. A
 * hover loop then starts, and the end buttons appear one second later.
 */
using Fibers;
using ElraTro;
using System.Collections;
using UnityEngine;

public class MasteryChallengeRewardView : UIView {
    [SerializeField] UILabel descriptionLabel;
    [SerializeField] GameObject claimButtonEnabled;
    [SerializeField] GameObject claimButtonDisabled;
    [SerializeField] GameObject endButtonsContainer;
    [SerializeField] SkeletonAnimation rewardAnimation;

    Fiber animationFiber = new Fiber();
    /// <summary>
    /// This fiber uses the manual bucket and advances only through Step in Update, so the hover
    /// loop runs only while this view updates.
    /// </summary>
    Fiber scrollHoverAnimationFiber = new Fiber(FiberBucket.Manual);

    protected override void ViewLoad(object[] parameters) {
        claimButtonEnabled.SetActive(true);
        claimButtonDisabled.SetActive(false);
        endButtonsContainer.SetActive(false);

        var masteryCurrentSetId = MasteryChallengeManager.Instance.CurrentSetId + 1;
        descriptionLabel.text = string.Format(L.Get("Busy Bee Challenge #{0} completed!"), masteryCurrentSetId);
    }

    void OnClaimClicked(UIEvent e) {
        claimButtonEnabled.SetActive(false);
        claimButtonDisabled.SetActive(true);
        animationFiber.Start(AnimateReward());   
    } 

    IEnumerator AnimateReward() {
        rewardAnimation.PlayAnimation(0, "scroll closed/open", false);

        Database.Sounds.resultScreenAfterStars.Play();

        // Waits until track 0 is empty, that is, until the open animation has finished playing.
        while (rewardAnimation.state.GetCurrent(0) != null) {
            yield return null;
        }

        const string finalAnimationName = "scroll open";
        rewardAnimation.PlayAnimation(0, finalAnimationName, false);
        var startEventName = rewardAnimation.GetRandomStartOfLoopEventName(finalAnimationName);
        var endEventName = rewardAnimation.GetEndOfLoopEventName(finalAnimationName, startEventName, false);

        // Loops the "scroll open" animation between a random start-of-loop event and its matching
        // end event.
        scrollHoverAnimationFiber.Start(rewardAnimation.PlayLoopBetweenEvents(finalAnimationName, startEventName, endEventName, -1));

        
        // The end buttons appear one second after the hover loop starts.
        yield return FiberHelper.Wait(1f, FiberHelper.WaitFlag.DoNotSubtractElapsedTime);

        claimButtonDisabled.SetActive(false);
        endButtonsContainer.SetActive(true);
    }


    void Update() {
        scrollHoverAnimationFiber.Step();
    }

    void OnClosedClicked(UIEvent e) {
        Close(0);
    }
}
