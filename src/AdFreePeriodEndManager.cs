/*
 * Runs two ad-removal offers: a time-limited no-ads pack popup that the map popup flow shows, and
 * a free-trial and subscription system that decides whether ads are disabled. The constructor
 * registers with MapPopupManager and subscribes to purchase and subscription-list events. It then
 * either creates the subscription popup handler or waits for server features that can activate the
 * subscription system later. Pack state lives in SynetroPlayerPrefs keys. Trial and subscription
 * state lives in a PersistableState held by userSettingsManager and is written back through Save
 * after changes. Showing the pack sets IsNoAdsPackSystemActivated, which makes
 * IsSubscriptionSystemAllowed false.
 */
using System;
using System.Collections;
using Fibers;
using Synetro;
using UnityEngine;

public class AdFreePeriodEndManager : MapPopupManager.IMapPopup {
    /// <summary>
    /// UTC moment the pack offer ends. It stays DateTime.MaxValue until the pack view has been
    /// shown once.
    /// </summary>
    private DateTime offerExpirationTime;
    /// <summary>
    /// Value of realtimeSinceStartup when the pack view last closed; ShouldShowPopupNoAdsPack uses
    /// it for the re-show interval.
    /// </summary>
    private float lastPopUpTime;

    private AdFreeSubscriptionPopupsHandler adFreeSubscriptionPopupsHandler;
    private readonly FeatureManager featureManager;
    static string FEATURE_NAME = "subscription-test";
    private readonly AdManagerBase adManagerBase;

    private readonly ConfigurationManager configurationManager;
    private readonly ShopManager shopManager;
    private readonly InAppPurchaseManager inAppPurchaseManager;
    private readonly AdManager adManager;
    
    public AdFreePeriodEndManager(UserSettingsManager userSettingsManager, ConfigurationManager configurationManager, InAppPurchaseManager inAppPurchaseManager, FeatureManager featureManager, AdManagerBase adManagerBase,
        ShopManager shopManager, AdManager adManager) {
        this.userSettingsManager = userSettingsManager;
        this.featureManager = featureManager;
        this.adManagerBase = adManagerBase;
        this.configurationManager = configurationManager;
        this.shopManager = shopManager;
        this.inAppPurchaseManager = inAppPurchaseManager;
        this.adManager = adManager;
        
        
        // Before the first showing, MaxValue leaves SecondsLeftForAdFreePeriodEndPack clamped to
        // the configured duration, so its > 0 check passes. For example, a duration of 86400 gives
        // min(huge, 86400) = 86400.
        if (PersistedAdFreePeriodEndPackViewShown) {
            offerExpirationTime = PersistedAdFreePeriodEndTimerUtc;
        } else {
            offerExpirationTime = DateTime.MaxValue;
        }

        // lastPopUpTime starts at 0, so subtracting the interval makes lastPopUpTime + interval
        // equal 0, and the interval check passes at once. For example, an interval of 600 gives
        // -600 + 600 = 0.
        lastPopUpTime -= configurationManager.Config.SpecialOffer.AdFreePeriodEndPackInterval;

        MapPopupManager.Instance.RegisterPopupObject(this);

        inAppPurchaseManager.PurchaseSuccessfulEvent += OnPurchaseSuccessfulEvent;
        inAppPurchaseManager.SubscriptionsListUpdatedEvent += OnSubscriptionsListUpdatedEvent;

        // Users who are already activated get the handler now. Otherwise, only non-paying users
        // without the pack system listen for server features.
        if (userSettingsManager.IsSubscriptionSystemActivated) {
            CreateSubscriptionPopupsHanlder(adManagerBase);
        } else {
            if (IsSubscriptionSystemAllowed()) {
                featureManager.OnReceivedFeaturesFromServer += OnReceivedFeaturesFromServer;
            }
        }
    }

    UserSettingsManager userSettingsManager { get; set; }
    PersistableState State { get { return userSettingsManager.AdFreePeriodEndManagerState; } }

    
    /// <summary>
    /// Activates the subscription system once, when the active server features contain
    /// FEATURE_NAME, and then unsubscribes itself. The allowance is checked again because the pack
    /// may have been shown since the constructor registered this handler.
    /// </summary>
    void OnReceivedFeaturesFromServer() {
        if (!IsSubscriptionSystemAllowed()) {
            return;
        }

        var features = FeatureManager.Instance.GetAllActiveFeatures();
        for (int i = 0; i < features.Count; ++i) {
            var feature = features[i];
            if (feature.Name == FEATURE_NAME) {
                userSettingsManager.IsSubscriptionSystemActivated = true;
                CreateSubscriptionPopupsHanlder(adManagerBase);
                featureManager.OnReceivedFeaturesFromServer -= OnReceivedFeaturesFromServer;
                break;
            }
        }
    }

    /// <summary>
    /// Creates the handler at most once, since both the constructor and the feature callback can
    /// reach this.
    /// </summary>
    void CreateSubscriptionPopupsHanlder(AdManagerBase adManagerBase) {
        if (this.adFreeSubscriptionPopupsHandler == null) {
           this. adFreeSubscriptionPopupsHandler = new AdFreeSubscriptionPopupsHandler(this, adManagerBase);
        }
    }

    /// <summary>
    /// MapPopupManager calls this. When the pack conditions hold, the ShowPackView coroutine is
    /// queued in the popup flow.
    /// </summary>
    public void TryShowPopup(int unlockedLevelIndex, MapPopupManager.PopupFlow popupFlow) {
        if (ShouldShowPopupNoAdsPack()) {
            popupFlow.AddPopup(ShowPackView());
        }
    }

    bool IsSubscriptionSystemAllowed() {
		return !userSettingsManager.IsPayingUser && !userSettingsManager.IsNoAdsPackSystemActivated;
	}

    /// <summary>
    /// The pack shows only under these conditions: the subscription system is off, the user is not
    /// paying, enough interstitials have been seen, offer time is left and the pack is still
    /// available. It must also either never have been shown or have its interval elapsed since the
    /// last close. With an interval of 600 and a close at 1000 s, it can show again only after 1600
    /// s.
    /// </summary>
    bool ShouldShowPopupNoAdsPack() {
        return
            !userSettingsManager.IsSubscriptionSystemActivated
            && !userSettingsManager.IsPayingUser
            && adManager.PersistedTotalInterstitialsShown >= configurationManager.Config.SpecialOffer.AdFreePeriodEndPackNrOfInterstitialViewsRequired
            && SecondsLeftForAdFreePeriodEndPack > 0
            && PersistedIsAdFreePeriodEndPackAvailable
            && (Time.realtimeSinceStartup > lastPopUpTime + configurationManager.Config.SpecialOffer.AdFreePeriodEndPackInterval || !PersistedAdFreePeriodEndPackViewShown);
    }

    /// <summary>
    /// Both flags are set before the view opens, so the subscription system can no longer be
    /// allowed. The first showing starts and persists a timer of the configured duration, and later
    /// showings reuse the stored expiry.
    /// </summary>
    public IEnumerator ShowPackView() {
        PersistedAdFreePeriodEndPackViewShown = true;
        userSettingsManager.IsNoAdsPackSystemActivated = true;

        // MinValue is what the getter returns when no timer string is stored.
        if (PersistedAdFreePeriodEndTimerUtc == DateTime.MinValue) {
            offerExpirationTime = DateTime.UtcNow.AddSeconds(configurationManager.Config.SpecialOffer.AdFreePeriodEndPackDuration);
            PersistedAdFreePeriodEndTimerUtc = offerExpirationTime;
        } else {
            offerExpirationTime = PersistedAdFreePeriodEndTimerUtc;
        }

        var vs = UIViewManager.Instance.ShowView<NoAdsPackView>();
        yield return vs.WaitForClose();

        // The time is recorded after the close, so the interval counts from dismissal, not from
        // opening.
        lastPopUpTime = Time.realtimeSinceStartup;

        // Any nonzero closing result withdraws the pack for good and has the ad manager handle it
        // as a validated purchase.
        if ((int)vs.ClosingResult != 0) {
            PersistedIsAdFreePeriodEndPackAvailable = false;
            HideShownAds();
        }
    }

    bool PersistedAdFreePeriodEndPackViewShown {
        get { return SynetroPlayerPrefs.GetBool("AdFreePeriodEndPackManagerAdFreePeriodEndPackViewShown", false); }
        set { SynetroPlayerPrefs.SetBool("AdFreePeriodEndPackManagerAdFreePeriodEndPackViewShown", value); }
    }

    /// <summary>
    /// Defaults to true, so the pack is available until expiry or a nonzero close clears it.
    /// </summary>
    bool PersistedIsAdFreePeriodEndPackAvailable {
        get { return SynetroPlayerPrefs.GetBool("AdFreePeriodEndManagerIsAdFreePeriodEndPackAvailable", true); }
        set { SynetroPlayerPrefs.SetBool("AdFreePeriodEndManagerIsAdFreePeriodEndPackAvailable", value); }
    }

    /// <summary>
    /// The timer only appears after the pack view has been shown, while the offer is available and
    /// still running.
    /// </summary>
    public bool ShouldShowAdFreePeriodEndPackTimer {
        get { return !userSettingsManager.IsSubscriptionSystemActivated && PersistedIsAdFreePeriodEndPackAvailable && SecondsLeftForAdFreePeriodEndPack > 0 && PersistedAdFreePeriodEndPackViewShown; }
    }

    /// <summary>
    /// Clamps the remaining time to [0, duration]. As a side effect, it marks the pack unavailable
    /// once the expiry has passed. For example, an expiry 90 s ahead with a 3600 s duration gives
    /// 90. An expiry 10 s ago gives -10, which flags the pack unavailable and returns 0.
    /// </summary>
    public double SecondsLeftForAdFreePeriodEndPack {
        get {
            var secondsLeftForAdFreePeriodEndPack = (offerExpirationTime - DateTime.UtcNow).TotalSeconds;

            if (secondsLeftForAdFreePeriodEndPack < 0) {
                PersistedIsAdFreePeriodEndPackAvailable = false;
            }

            double adFreePeriodEndPackDuration = configurationManager.Config.SpecialOffer.AdFreePeriodEndPackDuration;
            var arg = Math.Max(0f, secondsLeftForAdFreePeriodEndPack);

            return Math.Min(arg, adFreePeriodEndPackDuration);
        }
    }

    /// <summary>
    /// Hours are not wrapped at 24. For example, 93784 s formats as 26:03:04.
    /// </summary>
    public string GetRemainingTimeOnAdFreePeriodEndPack() {
        var remainingTime = new TimeSpan(0, 0, (int)SecondsLeftForAdFreePeriodEndPack);
        return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)remainingTime.TotalHours, remainingTime.Minutes, remainingTime.Seconds);
    }

    /// <summary>
    /// Stored as a secured string with whole-second precision in "yyyy-MM-dd HH:mm:ss" form. An
    /// empty value reads back as DateTime.MinValue.
    /// </summary>
    static DateTime PersistedAdFreePeriodEndTimerUtc {
        get {
            var updatedDataText = SynetroPlayerPrefs.GetSecuredString("AdFreePeriodEndManagerAdFreePeriodEndTimer", string.Empty);

            if (updatedDataText.Length > 0) {
                return DateTime.ParseExact(updatedDataText, "yyyy-MM-dd HH:mm:ss", null);
            }

            return DateTime.MinValue;
        }
        set { SynetroPlayerPrefs.SetSecuredString("AdFreePeriodEndManagerAdFreePeriodEndTimer", value.ToString("yyyy-MM-dd HH:mm:ss")); }
    }

    DateTime PersistedFirstInstallTime {
        get {
            var firstInstallTimeString = SynetroPlayerPrefs.GetSecuredString("AdProviderManagerFirstInstallTime", string.Empty);

            if (firstInstallTimeString.Length > 0) {
                return DateTime.ParseExact(firstInstallTimeString, "yyyy-MM-dd HH:mm:ss", null);
            }

            return DateTime.MinValue;
        }
    }

    #region No Ads Subscription View
    
    /// <summary>
    /// Runs at most once per saved state. The client flag is set before the view opens and saved
    /// after it closes. The callback receives whether a trial is active afterwards.
    /// </summary>
    public IEnumerator TryShowFirstNoAdsView(Action<bool> callback) {
        if (State.SubscriptionSystemActivatedOnClient) {
            yield break;
        }

        State.SubscriptionSystemActivatedOnClient = true;
        
        yield return TryToShowNoAdsView(true, (isTrialActive) => {
            if (callback != null) callback(isTrialActive);
        });

        Save();
    }

    /// <summary>
    /// A successful purchase that is not an auto-renewable subscription grants the configured trial
    /// time. That time is banked when a subscription is active, added to a running trial, or used
    /// to start a new trial. Subscriptions themselves are picked up from the subscription-list
    /// event.
    /// </summary>
    void OnPurchaseSuccessfulEvent(InAppPurchaseManagerBase.PurchaseSuccessfulEventData purchaseEventDate) {
        if (!IsSubscriptionSystemActive || !IsEligibleForNoAdSubscription) {
            return;
        }

        var inAppProduct = inAppPurchaseManager.GetProductForIdentifier(purchaseEventDate.ProductId);
        
        if (inAppProduct.ProductType == "Auto-Renewable Subscription") {
            return;
        }

        var trialDuration = GetTrialDurationFromConfig();

        if (IsSubscriptionActive) {
            SaveTrialTime(trialDuration);
        } else if (IsTrialActive) {
            ExtendTrial(trialDuration);
        } else {
            StartTrial(trialDuration);
        }
    }
    
    /// <summary>
    /// Records the no-ads subscription if the store list contains its product and none is active
    /// yet. It then clears a lapsed product id and resumes banked trial time.
    /// </summary>
    void OnSubscriptionsListUpdatedEvent(System.Collections.Generic.List<InAppSubscription> inAppSubscriptions) {
        if (!IsSubscriptionSystemActive || !IsEligibleForNoAdSubscription) {
            return;
        }

        var shopItem = shopManager.GetShopItem(ShopItemType.NoAdsSubscription);
        var inAppProduct = inAppPurchaseManager.GetProductForIdentifier(shopItem.FullIAPIdentifier);

        for (int i = 0; i < inAppSubscriptions.Count; i++) {
            if (!IsSubscriptionActive && inAppSubscriptions[i].ProductId == inAppProduct.Identifier) {
                OnSubscribe(inAppSubscriptions[i].ProductId);
            }
        }

        // This order matters: clearing a lapsed subscription first makes IsSubscriptionActive
        // false, so TryToRestoreTrialPeriod can resume saved trial time.
        TryToUnsubscribe();
        TryToRestoreTrialPeriod();
    }
    
    /// <summary>
    /// Setting HasPlayerStartedFreeTrial makes IsFreeTrialAvailable false, so the trial offer view
    /// is not shown again.
    /// </summary>
    void StartTrial(TimeSpan adsFreeDuration) {
        State.HasPlayerStartedFreeTrial = true;
        AddTrialTime(adsFreeDuration);

        NoAdsAnalytics.LogNoAdsSubscriptionTrialStarted(configurationManager.Config.BBAdConfig.AdFreeTrialPeriodDuration);

        HideShownAds();
    }

    void ExtendTrial(TimeSpan adsFreeDuration) {
        AddTrialTime(adsFreeDuration);
        NoAdsAnalytics.LogNoAdsSubscriptionTrialExtended(GetNoAdsTrialSecondsLeft(), configurationManager.Config.BBAdConfig.AdFreeTrialPeriodDuration);
    }

    /// <summary>
    /// A missing or expired trial restarts from now; a running one is extended. An expiry 2 h ahead
    /// plus 24 h ends 26 h ahead. An expiry from yesterday plus 24 h ends 24 h from now.
    /// </summary>
    void AddTrialTime(TimeSpan adsFreeDuration) {
        if (State.TrialExpirationDate == DateHelper.DefaultTime || State.TrialExpirationDate < DateTime.UtcNow) {
            State.TrialExpirationDate = DateTime.UtcNow.Add(adsFreeDuration);
        } else {
            State.TrialExpirationDate = State.TrialExpirationDate.Add(adsFreeDuration);
        }

        Save();
    }

    /// <summary>
    /// When neither a subscription nor a trial is running, banked time starts a new trial and the
    /// bank is emptied.
    /// </summary>
    void TryToRestoreTrialPeriod() {
        if (!IsSubscriptionActive && !IsTrialActive) {
            if (State.SavedTrialTime.TotalSeconds > 0) {
                StartTrial(State.SavedTrialTime);
                State.SavedTrialTime = TimeSpan.Zero;
                Save();
            }
        }
    }
    
    TimeSpan GetTrialDurationFromConfig() {
        var seconds = configurationManager.Config.BBAdConfig.AdFreeTrialPeriodDuration;
        return new TimeSpan(0, 0, seconds);
    }

    /// <summary>
    /// Remaining time of one full day or more shows a day count one above the whole days. For
    /// example, 1 day 5 h gives TotalDays 1.2, which shows as 2 followed by the localized "Days".
    /// Less than a day shows hh:mm:ss, and expired time shows 00:00:00.
    /// </summary>
    public string GetRemainingTrialTimeAsString() {
        var remainingTime = State.TrialExpirationDate - DateTime.UtcNow;

        string result;

        if (remainingTime.TotalSeconds > 0) {
            if ((int)remainingTime.TotalDays >= 1) {
                result = string.Format("{0:D1} {1}", (int)remainingTime.TotalDays + 1, L.Get("Days"));
            } else {
                result = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)remainingTime.TotalHours, remainingTime.Minutes, remainingTime.Seconds);
            }
        } else {
            result = "00:00:00";
        }

        return result;
    }
    
    /// <summary>
    /// Banks any unused trial time in SavedTrialTime, clears the trial and records the product id,
    /// so TryToRestoreTrialPeriod can resume the trial after the subscription lapses.
    /// </summary>
    void OnSubscribe(string productId) {
        SaveTrialTime(State.TrialExpirationDate - DateTime.UtcNow);

        State.TrialExpirationDate = DateHelper.DefaultTime;
        State.IAPProductId = productId;

        Save();

        NoAdsAnalytics.LogNoAdsSubscriptionSubscribed(GetNoAdsTrialSecondsLeft());

        HideShownAds();
    }

    void TryToUnsubscribe() {
        if (!IsSubscriptionActive && !string.IsNullOrEmpty(State.IAPProductId)) {
            State.IAPProductId = string.Empty;
            Save();
        }
    }

    /// <summary>
    /// Zero or negative spans, such as the remainder of an expired trial, are ignored.
    /// </summary>
    void SaveTrialTime(TimeSpan spareTime) {
        if (spareTime.TotalSeconds > 0) {
            State.SavedTrialTime += spareTime;
            Save();
        }
    }

    /// <summary>
    /// Requires both the server-side activation in user settings and the client activation set by
    /// TryShowFirstNoAdsView.
    /// </summary>
    public bool IsSubscriptionSystemActive {
        get { return userSettingsManager.IsSubscriptionSystemActivated && State.SubscriptionSystemActivatedOnClient; }
    }
    
    /// <summary>
    /// Shows the end-of-trial subscription offer at most once: only after a trial was started and
    /// has ended, with no subscription running. The shown flag is saved before the view opens. A
    /// closing result of 1 counts as subscribed and is followed by the celebration view. The
    /// callback gets false when the view is skipped.
    /// </summary>
    public IEnumerator TryToShowNoAdsFreeSubscriptionViewAfterTrialEnded(Action<bool> callback) {
        if (!IsSubscriptionSystemActive || !IsEligibleForNoAdSubscription || !State.HasPlayerStartedFreeTrial
            || IsTrialActive || IsSubscriptionActive || State.EndTrialSubscriptionViewShown) {
            if (callback != null) callback(false);
            yield break;
        }

        State.EndTrialSubscriptionViewShown = true;
        Save();

        var vs = UIViewManager.Instance.ShowView<NoAdsSubscriptionView>(true);
        yield return vs.WaitForClose();
        bool subscribed = (int)vs.ClosingResult == 1;
        if (subscribed) {
            yield return UIViewManager.Instance.ShowView<NoAdsSubscribeCelerationView>().WaitForClose();
        }
        if (callback != null) callback(subscribed);
    }
    
    /// <summary>
    /// Offers the trial view if no trial was ever started, and a result of 1 starts it. Otherwise
    /// the subscription view is shown, and a result of 1 leads to the celebration view. The
    /// callback reports IsTrialActive at the end, so subscribing without a trial reports false.
    /// </summary>
    public IEnumerator TryToShowNoAdsView(bool isOkWithAdsButtonVisible, Action<bool> callback = null) {
        if (!IsEligibleForNoAdSubscription) {
            if (callback != null) callback(false);
            yield break;
        }

        if (IsFreeTrialAvailable) {
            var vs = UIViewManager.Instance.ShowView<NoAdsTrialView>(isOkWithAdsButtonVisible);
            yield return vs.WaitForClose();
            if ((int)vs.ClosingResult == 1) {
                StartTrial(GetTrialDurationFromConfig());
            }
        } else {
            var vs = UIViewManager.Instance.ShowView<NoAdsSubscriptionView>(false);
            yield return vs.WaitForClose();
            if ((int)vs.ClosingResult == 1) {
                yield return UIViewManager.Instance.ShowView<NoAdsSubscribeCelerationView>().WaitForClose();
            }
        }

        if (callback != null) callback(IsTrialActive);
    }
    #endregion No Ads Subscription View

    #region Helpers 
    /// <summary>
    /// Returns false only when the subscription system is activated, the user is eligible, and
    /// client activation has not happened yet.
    /// </summary>
    public bool IsAdControlSystemInitialized() {
        if (userSettingsManager.IsSubscriptionSystemActivated) {
            if (!IsEligibleForNoAdSubscription) {
                return true;
            }
            return State.SubscriptionSystemActivatedOnClient;
        }
        return true;
    }
    
    public bool IsEligibleForNoAdFreeTrial {
        get { return userSettingsManager.IsEligibleForNoAdFreeTrial; }
    }

    public bool IsTrialActive {
        get { return DateTime.UtcNow < State.TrialExpirationDate; }
    }

    public bool IsEligibleForNoAdSubscription {
        get { return userSettingsManager.IsEligibleForNoAdSubscription; }
    }

    public bool IsSubscriptionActive {
        get { return !string.IsNullOrEmpty(State.IAPProductId) && inAppPurchaseManager.IsSubscriptionActive(State.IAPProductId); }
    }

    /// <summary>
    /// Under the subscription system, ineligible users never see ads; eligible users are ad-free
    /// while a trial or subscription runs. Without the system, only paying users are ad-free.
    /// </summary>
    public bool IsAdsDisabled {
        get {
            if (userSettingsManager.IsSubscriptionSystemActivated) {
                if (!IsEligibleForNoAdSubscription) {
                    return true;
                }
                
                if (IsTrialActive) {
                    return true;
                }
                
                if (IsEligibleForNoAdSubscription && IsSubscriptionActive) {
                    return true;
                }
            } else {
                return userSettingsManager.IsPayingUser;
            }

            return false;
        }
    }

    void HideShownAds() {
        adManagerBase.HandlePurchaseValidated();
    }

    bool IsFreeTrialAvailable {
        get { return !State.HasPlayerStartedFreeTrial; }
    }

    /// <summary>
    /// Clamps an expired or unset trial to 0 seconds.
    /// </summary>
    int GetNoAdsTrialSecondsLeft() {
        var sessionLength = State.TrialExpirationDate - DateTime.UtcNow;
        return sessionLength.TotalSeconds < 0 ? 0 : (int)sessionLength.TotalSeconds;
    }
    
    /// <summary>
    /// Assigns the state back to its own property, so the AdFreePeriodEndManagerState setter runs
    /// after the in-place changes made in this class.
    /// </summary>
    void Save() {
        userSettingsManager.AdFreePeriodEndManagerState = userSettingsManager.AdFreePeriodEndManagerState;
    }
    #endregion Helpers

    #region Persistable State
    /// <summary>
    /// Trial and subscription state, serialized with short JSON keys. A new instance has no product
    /// id, DateHelper.DefaultTime as trial expiry, all flags false and zero saved time.
    /// </summary>
    public class PersistableState {
        public PersistableState() {
            IAPProductId = string.Empty;
            TrialExpirationDate = DateHelper.DefaultTime;
            HasPlayerStartedFreeTrial = false;
            SubscriptionSystemActivatedOnClient = false;
            EndTrialSubscriptionViewShown = false;
            SavedTrialTime = new TimeSpan();
        }

        [JsonSerializable("iapid")] public string IAPProductId { get; set; }

        [JsonSerializable("tet")] public DateTime TrialExpirationDate { get; set; }

        [JsonSerializable("pst")] public bool HasPlayerStartedFreeTrial { get; set; }

        [JsonSerializable("ssa")] public bool SubscriptionSystemActivatedOnClient { get; set; }

        [JsonSerializable("svs")] public bool EndTrialSubscriptionViewShown { get; set; }

        [JsonSerializable("saft")] public TimeSpan SavedTrialTime { get; set; }

        /// <summary>
        /// Combines another copy into this one. Client activation is ORed, and the larger saved
        /// trial time wins. If only the other copy has a product id, it is adopted; an equal id on
        /// both sides also marks the trial as used and resets the trial date. With no id on either
        /// side, the other trial is taken if only it started, or the later expiry wins if both did.
        /// Different ids keep ours, and EndTrialSubscriptionViewShown is left as it is.
        /// </summary>
        public void MergeOtherIntoThis(PersistableState other) {
            SubscriptionSystemActivatedOnClient |= other.SubscriptionSystemActivatedOnClient;
            SavedTrialTime = SavedTrialTime.TotalSeconds < other.SavedTrialTime.TotalSeconds ? other.SavedTrialTime : SavedTrialTime;

            if (string.IsNullOrEmpty(IAPProductId) && !string.IsNullOrEmpty(other.IAPProductId)) {
                IAPProductId = other.IAPProductId;
                HasPlayerStartedFreeTrial = true;
                TrialExpirationDate = DateHelper.DefaultTime;
            } else if (!string.IsNullOrEmpty(IAPProductId) && !string.IsNullOrEmpty(other.IAPProductId)) {
                if (IAPProductId == other.IAPProductId) {
                    HasPlayerStartedFreeTrial = true;
                    TrialExpirationDate = DateHelper.DefaultTime;
                }
            } else if (string.IsNullOrEmpty(IAPProductId) && string.IsNullOrEmpty(other.IAPProductId)) {
                if (!HasPlayerStartedFreeTrial && other.HasPlayerStartedFreeTrial) {
                    HasPlayerStartedFreeTrial = true;
                    TrialExpirationDate = other.TrialExpirationDate;
                } else if (HasPlayerStartedFreeTrial && other.HasPlayerStartedFreeTrial) {
                    TrialExpirationDate = TrialExpirationDate < other.TrialExpirationDate ? other.TrialExpirationDate : TrialExpirationDate;
                }
            }
        }

        /// <summary>
        /// Compares every field except EndTrialSubscriptionViewShown.
        /// </summary>
        public bool DataEqual(PersistableState other) {
            if (IAPProductId != other.IAPProductId) {
                return false;
            }

            if (TrialExpirationDate != other.TrialExpirationDate) {
                return false;
            }

            if (HasPlayerStartedFreeTrial != other.HasPlayerStartedFreeTrial) {
                return false;
            }

            if (SubscriptionSystemActivatedOnClient != other.SubscriptionSystemActivatedOnClient) {
                return false;
            }

            if (SavedTrialTime != other.SavedTrialTime) {
                return false;
            }

            return true;
        }
    }
    #endregion Persistable State
}
