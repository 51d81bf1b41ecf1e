using System.Collections;
using VelviNia.Foundation;

/// <summary>
/// The ad-free subscription's map popups, once the subscription system is on for the player: the
/// first no-ads offer (trial or subscription), then, when a trial has run out, the offer to
/// subscribe. Registered with the map popup manager on creation.
/// </summary>
public class AdFreeSubscriptionPopupsHandler : MapPopupManager.IMapPopup
{
    private readonly AdFreePeriodEndManager adFreePeriodEndManager;

    public AdFreeSubscriptionPopupsHandler(AdFreePeriodEndManager adFreePeriodEndManager, AdManagerBase adManagerBase)
    {
        this.adFreePeriodEndManager = adFreePeriodEndManager;
        MapPopupManager.Instance.RegisterPopupObject(this);
    }

    public void TryShowPopup(int unlockedLevelIndex, MapPopupManager.PopupFlow popupFlow)
    {
        if (!adFreePeriodEndManager.IsEligibleForNoAdSubscription)
        {
            return;
        }

        // Something shows: the first offer is still due, or a trial has run out and the offer to
        // subscribe has not been shown yet.
        AdFreePeriodEndManager.PersistableState state = ManagerRepository.Get<UserSettingsManager>().AdFreePeriodEndManagerState;
        if (!adFreePeriodEndManager.IsSubscriptionSystemActive
            || (state.HasPlayerStartedFreeTrial && !state.EndTrialSubscriptionViewShown
                && !adFreePeriodEndManager.IsTrialActive && !adFreePeriodEndManager.IsSubscriptionActive))
        {
            popupFlow.AddPopup(ShowPopups());
        }
    }

    private IEnumerator ShowPopups()
    {
        // The first offer shows once per client; the after-trial offer once per trial.
        yield return adFreePeriodEndManager.TryShowFirstNoAdsView(null);
        yield return adFreePeriodEndManager.TryToShowNoAdsFreeSubscriptionViewAfterTrialEnded(null);
    }
}
