/*
 * Map popup for the end of the challenge. When the feature manager says the saved challenge state
 * should end, it queues a coroutine that ends the feature and then shows the end view.
 */
using System.Collections;
using System.Collections.Generic;

public class MasteryChallengeEndPopup : MapPopupManager.IMapPopup
{
    /// <summary>
    /// The popup registers itself on construction, so creating one is enough to take part.
    /// </summary>
    public MasteryChallengeEndPopup()
    {
        MapPopupManager.Instance.RegisterPopupObject(this);
    }

    private bool ShouldShow()
    {
        return FeatureManager.Instance.ShouldEnd(MasteryChallengeManager.Instance.GetPersistableState);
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
        FeatureManager.Instance.EndFeature(MasteryChallengeManager.FEATURE_NAME);

        yield return MasteryChallengeManager.Instance.ShowEndView();
    }
}
