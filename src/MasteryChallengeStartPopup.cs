/*
 * Map popup for the start of the challenge. When the manager allows a start, it queues a coroutine
 * that starts the feature and then shows the start view.
 */
using System.Collections;
using System.Collections.Generic;

public class MasteryChallengeStartPopup : MapPopupManager.IMapPopup
{
    public MasteryChallengeStartPopup()
    {
        MapPopupManager.Instance.RegisterPopupObject(this);
    }

    private bool ShouldShow()
    {
        return MasteryChallengeManager.Instance.ShouldStart();
    }

    public void TryShowPopup(int unlockedLevelIndex, MapPopupManager.PopupFlow popupFlow)
    {
        if (ShouldShow())
        {
            popupFlow.AddPopup(ShowPopup());
        }
    }

    private IEnumerator ShowPopup()
    {
        // StartFeature runs only when the queued coroutine begins, not when the popup is queued.
        FeatureManager.Instance.StartFeature(MasteryChallengeManager.FEATURE_NAME);

        yield return MasteryChallengeManager.Instance.ShowStartView();
    }
}
