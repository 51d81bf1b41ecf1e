/*
 * Retries submitting a persisted, not-yet-submitted completed challenge level. A retry click
 * starts UpdateState on a fiber, which shows the wait pivot while submitting and switches to the
 * retry pivot on error. On success it resets both persisted markers to -1 and closes with 1. The
 * fiber is terminated when the view disappears.
 */
using Fibers;
using System.Collections;
using UnityEngine;

public class ChallengeSubmitLevelCompletedView : UIView
{
    public GameObject retryPivot;
    public GameObject waitPivot;

    private Fiber updateFiber = new Fiber();

	protected override void ViewLoad (params object[] parameters) {}

    protected override void ViewWillDisappear()
    {
        updateFiber.Terminate();
    }

    public void EnablePivot(GameObject pivot)
    {
        // Passing waitPivot or retryPivot leaves exactly that one active; any other object hides
        // both.
        waitPivot.SetActive(pivot == waitPivot);
        retryPivot.SetActive(pivot == retryPivot);
    }

    IEnumerator UpdateState()
    {
        int unsubmittedLevel = ChallengeManagerBase.Instance.GetPersistedUnsubmittedLevelCompleted();

        // -1 means no level is pending, so the view closes with 1 at once.
        if (unsubmittedLevel != -1)
        {
            EnablePivot(waitPivot);

            object error = null;
            yield return ChallengeManagerBase.Instance.SubmitLevelCompleted(unsubmittedLevel, true, err => { error = err; });

            if (error != null)
            {
                EnablePivot(retryPivot);
            }
            else
            {
                ChallengeManagerBase.Instance.SetPersistedUnsubmittedLevelCompleted(-1);
                ChallengeManagerBase.Instance.SetPersistedChallengeVersionForUnsubmittedLevelCompleted(-1);
                Close(1);
            }
        }
        else
        {
            Close(1);
        }
    }

    void DismissClicked (UIEvent e) { Close(0); }
    void RetryClicked(UIEvent e) { updateFiber.Start(UpdateState()); }
}
