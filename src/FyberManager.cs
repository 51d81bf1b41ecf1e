/*
 * Wraps the Fyber SDK for a Unity app: the constructor starts the SDK, then coroutine pairs
 * request and show interstitial, rewarded video and offer-wall ads, while banners have a request
 * coroutine plus plain show and destroy methods. Each request coroutine sets a requesting flag,
 * passes lambdas to a private callback adapter, and yields every frame until an SDK callback
 * clears the flag and stores or nulls the cached ad. The matching show coroutine needs that cached
 * ad, disables UI input, and yields until the finish callback clears its showing flag. Only one
 * full-screen format can show at a time. Offer-wall currency is summed into a persisted coin
 * total.
 */
using System;
using System.Collections;
using FyberPlugin;
using UnityEngine;

/// <summary>
/// Singleton facade whose cached ad fields and flags are written from SDK callbacks and read by
/// coroutines polling them each frame; together they form a small state machine per ad format.
/// </summary>
public class FyberManager : SingleInstance<FyberManager> {
    #region Interstitials properties

    /// <summary>
    /// Cached, not-yet-shown ads. Each is set by its request's available callback and cleared on
    /// not-available, on request error, or when the ad starts. Video and interstitial are also
    /// cleared on foreground resume. A null field makes the matching Show exit at once.
    /// </summary>
    private Ad              videoAd             = null;
    private Ad              interstitialAd      = null;
    private Ad              offerWallAd         = null;
    private BannerAd        bannerAd            = null;
    /// <summary>
    /// Source of the paying-user flag that is pushed to the SDK before every request.
    /// </summary>
    private IFyberUserSettings userSettings     = null;

    public bool     IsRequestingInterstitial    { get; private set; }
    public bool     IsInterstitialAvailable     { get { return interstitialAd != null; } }
    public bool     IsInterstitialShowing       { get; private set; }

    #endregion

    #region Video properties

    public bool     IsRequestingVideo           { get; private set; }
    public bool     IsVideoAvailable            { get { return videoAd != null; } }
    public bool     IsVideoShowing              { get; private set; }

    #endregion

    #region OfferWall properties

    public bool     IsRequestingOfferWall       { get; private set; }
    public bool     IsOfferWallAvailable        { get { return offerWallAd != null; } }
    public bool     IsOfferWallShowing          { get; private set; }

    /// <summary>
    /// Running coin total from offer-wall currency checks. It is loaded from prefs at construction,
    /// increased on each successful check that is not a fresh install, and saved after each change;
    /// ResetOfferWallReward sets it back to zero.
    /// </summary>
    public int      OfferWallRewardedCoins      { get; private set; }

    #endregion

    #region Banner properties

    public bool     IsRequestingBanner          { get; private set; }
    public bool     IsBannerShowing             { get; private set; }
    public bool     IsBannerAvailable           { get { return bannerAd != null; } }

    /// <summary>
    /// Divisor in BannerHeight; it stays 1.0 in this class, so it leaves the height unchanged.
    /// </summary>
    private float resolutionSamplingFactor = 1.0f;

    /// <summary>
    /// Base banner height: 90 on tablets, 50 otherwise, matching the tablet/phone network sizes
    /// chosen below.
    /// </summary>
    public int DefaultBannerHeight              { get { return SystemInfoHelper.IsTablet() ? 90 : 50; } }
    public float BannerHeight 
    { 
        get 
        { 
            // Float arithmetic, so nothing is truncated. Example: tablet with getDensity returning
            // 2.0 and the factor at 1.0 gives 2.0 * 90 / 1.0 = 180; a phone at 1.5 gives 75.
            return ScreenMultiplier * DefaultBannerHeight / resolutionSamplingFactor; 
        }
    }

    private float ScreenMultiplier              { get { return DeviceUtilsAndroid.getDensity(); } }

    /// <summary>
    /// Tablets ask each network for its larger format; both sizes are passed to the banner request.
    /// </summary>
    private NetworkBannerSize AdMobNetworkBannerSize           { get { return SystemInfoHelper.IsTablet() ? AdMobNetworkBannerSizes.LEADERBOARD : AdMobNetworkBannerSizes.BANNER; } }
    private NetworkBannerSize FacebookNetworkBannerSize        { get { return SystemInfoHelper.IsTablet() ? FacebookNetworkBannerSizes.BANNER_90 : FacebookNetworkBannerSizes.BANNER_50; } }

    /// <summary>
    /// Raised from the banner error callback set up in ShowBanner; it may have no subscribers.
    /// </summary>
    public event Action BannerErrorCallback;

    #endregion

    #region Test bed properties

    /// <summary>
    /// True while any full-screen format is on screen, and every Show coroutine refuses to start
    /// while it is set. Banners are not counted.
    /// </summary>
    private bool IsShowingAd { get { return IsInterstitialShowing || IsVideoShowing || IsOfferWallShowing; } }

    #endregion

    #region Initialization

    /// <summary>
    /// Order matters: Start() returns the settings object used just below, then the resume hook is
    /// attached, and last the stored reward is loaded. The log line reads userSettings.IsPayingUser
    /// from the parameter, so the argument must not be null.
    /// </summary>
    public FyberManager(string appId, string securityToken, IFyberUserSettings userSettings) {
        Log("FyberManager/ctor - appId=" + appId + ", userId=" + SystemInfoHelper.DeviceID + ", userSettings.IsPayingUser=" + userSettings.IsPayingUser);

        var settings = Fyber.With(appId)
                            .WithUserId(SystemInfoHelper.DeviceID)
                            .WithSecurityToken(securityToken)
                            .Start();

        Log("FyberManager/ctor - Fyber started");

        // Tells the SDK not to notify the user itself on completion or on reward.
        settings.NotifyUserOnCompletion(false)
                .NotifyUserOnReward(false);

        // Every return to the foreground then drops the cached interstitial and video.
        ActivityManager.onResumeEvent += ApplicationWillEnterForeground;

        this.userSettings = userSettings;

        // OfferWallRewardedCoins is 0 at this point, so it ends up equal to the stored total.
        LoadPersistedOfferWallReward();
    }

    #endregion

    #region Test bed

    /// <summary>
    /// Logging goes through HockeySDKCommon; these are static so the nested callback classes can
    /// call them too.
    /// </summary>
    private static void Log(string message) {
        HockeySDKCommon.Log(message);
    }

    private static void LogError(string message) {
        HockeySDKCommon.LogError(message);
    }

    private static void LogException(string message) {
        HockeySDKCommon.LogException(message);
    }

    #endregion

    #region Application state events

    /// <summary>
    /// Forces a fresh request before the next interstitial or video can show. Offer wall and banner
    /// caches are kept. Each Show coroutine wraps its ad in ActivityManager's
    /// Push/PopIgnoreNextOnResumeEventIfNoNewIntent pair.
    /// </summary>
    private void ApplicationWillEnterForeground() {
        Log("FyberManager/ApplicationWillEnterForeground - resetting cached ads");

        interstitialAd = null;
        videoAd = null;
    }

    #endregion

    #region Apply Fyber user

    /// <summary>
    /// Runs just before each request so the SDK's User gets the current paying-user state.
    /// </summary>
    private void ApplyFyberUser() {
        Log("FyberManager/ApplySPUser - userSettings.IsPayingUser=" + userSettings.IsPayingUser);
        User.SetIap(userSettings.IsPayingUser);
    } 

    #endregion

    #region Interstitial

    /// <summary>
    /// Coroutine that ends once an INTERSTITIAL callback clears IsRequestingInterstitial. If a
    /// request is already running, the call ends at once without waiting for it, so callers should
    /// check IsInterstitialAvailable afterwards.
    /// </summary>
    public IEnumerator RequestInterstitial() {  
        Log("FyberManager/RequestInterstitial - IsRequestingInterstitial=" + IsRequestingInterstitial + ", IsInterstitialAvailable=" + IsInterstitialAvailable);

        if (IsRequestingInterstitial) {
            yield break;
        }

        // RequestError carries no format, so this handler clears interstitial state
        // unconditionally.
        Action<RequestError> adRequestErrorHandler = delegate (RequestError error) {
            LogError("FyberManager/RequestInterstitial/adRequestErrorHandler - error.Description=" + error.Description);

            IsRequestingInterstitial = false;
            interstitialAd = null;
        };

        Action<Ad> adAvailableHandler = delegate (Ad ad) {
            // A callback for another format is ignored and leaves the flag set, so the wait loop
            // keeps going.
            if (ad.AdFormat != AdFormat.INTERSTITIAL) {
                return;
            }
            
            interstitialAd = ad;            
            IsRequestingInterstitial = false;     

            Log("FyberManager/RequestInterstitial/adAvailableHandler - ad.AdFormat=" + ad.AdFormat);
        };

        Action<AdFormat> adNotAvailableHandler = delegate (AdFormat adFormat) {
            if (adFormat != AdFormat.INTERSTITIAL) {
                return;
            }

            interstitialAd = null;
            IsRequestingInterstitial = false;

            Log("FyberManager/RequestInterstitial/adNotAvailableHandler - adFormat=" + adFormat);
        };

        // Set before Request() so that a callback fired synchronously inside it can clear the flag
        // and the loop below exits immediately.
        IsRequestingInterstitial = true;

        ApplyFyberUser();

        InterstitialRequester.Create()
            .WithCallback(new RequestCallbackHandler(adAvailableHandler, adNotAvailableHandler, adRequestErrorHandler))
            .Request();

        Log("FyberManager/RequestInterstitial - request started");

        // Polls once per frame with no timeout; only one of the three handlers ends the wait.
        while (IsRequestingInterstitial) {
            yield return null;
        }
    }

    /// <summary>
    /// Needs a cached interstitial and no other full-screen ad on screen; otherwise it ends without
    /// showing. It completes after the ad's finish callback.
    /// </summary>
    public IEnumerator ShowInterstitial() {
        Log("FyberManager/ShowInterstitial - IsInterstitialAvailable=" + IsInterstitialAvailable + ", IsShowingAd=" + IsShowingAd + ", interstitialAd is " + (interstitialAd != null ? "not null" : "null"));

        if (interstitialAd == null || IsShowingAd) {
            Log("FyberManager/ShowInterstitial - no interstitial is available for showing");
            yield break;
        }

        // Both steps stay in effect until the wait loop below exits, and then they are undone in
        // reverse order.
        ActivityManager.PushIgnoreNextOnResumeEventIfNoNewIntent();
        UICamera.DisableInput();

        Action<Ad> adStartedHandler = delegate (Ad ad) {
            if (ad.AdFormat != AdFormat.INTERSTITIAL) {
                return;
            }

            // Clearing on start means the same Ad object is never started twice;
            // IsInterstitialAvailable turns false while it plays.
            interstitialAd = null;
            Log("FyberManager/ShowInterstitial/adStartedHandler - ad.AdFormat=" + ad.AdFormat);
        };

        Action<AdResult> adFinishedHandler = delegate(AdResult adResult) {
            if (adResult.AdFormat != AdFormat.INTERSTITIAL) {
                return;
            }

            // Ends the wait loop in ShowInterstitial, which then restores input.
            IsInterstitialShowing = false;

            Log("FyberManager/ShowInterstitial/adFinishedHandler - adResult.AdFormat=" + adResult.AdFormat + ", adResult.Message=" + adResult.Message + ", adResult.Status=" + adResult.Status);
        };

        // Set before Start() so IsShowingAd blocks other Show calls, and so a finish callback
        // raised during Start is not overwritten.
        IsInterstitialShowing = true;

        interstitialAd.WithCallback(new AdCallbackHandler(adStartedHandler, adFinishedHandler)).Start();

        Log("FyberManager/ShowInterstitial - show ad started");

        while (IsInterstitialShowing) {
            yield return null;
        }

        UICamera.EnableInput();
        ActivityManager.PopIgnoreNextOnResumeEventIfNoNewIntent();
    }

    #endregion

    #region Video

    /// <summary>
    /// Same flow as RequestInterstitial, for rewarded video (AdFormat.VIDEO).
    /// </summary>
    public IEnumerator RequestVideo() {
        Log("FyberManager/RequestVideo - IsRequestingVideo=" + IsRequestingVideo + ", IsVideoAvailable=" + IsVideoAvailable);

        if (IsRequestingVideo) {
            yield break;
        }

        // RequestError has no format, so video state is always cleared here.
        Action<RequestError> adRequestErrorHandler = delegate (RequestError error) {
            LogError("FyberManager/RequestVideo/adRequestErrorHandler - error.Description=" + error.Description);
            IsRequestingVideo = false;
            videoAd = null;
        };

        Action<Ad> adAvailableHandler = delegate (Ad ad) {
            if (ad.AdFormat != AdFormat.VIDEO) {
                return;
            }

            videoAd = ad;
            IsRequestingVideo = false;

            Log("FyberManager/RequestVideo/adAvailableHandler - ad.AdFormate=" + ad.AdFormat);
        };

        Action<AdFormat> adNotAvailableHandler = delegate (AdFormat adFormat) {
            if (adFormat != AdFormat.VIDEO) {
                return;
            }

            videoAd = null;
            IsRequestingVideo = false;

            Log("FyberManager/RequestVideo/adNotAvailableHandler - adFormat=" + adFormat);
        };

        IsRequestingVideo = true;

        // Keeps the SDK's paying-user flag current for this video request.
        ApplyFyberUser();

        RewardedVideoRequester.Create()
            .WithCallback(new RequestCallbackHandler(adAvailableHandler, adNotAvailableHandler, adRequestErrorHandler))
            .Request();

        Log("FyberManager/RequestVideo - request started");

        while (IsRequestingVideo) {
            yield return null;
        }
    }

    /// <summary>
    /// Calls videoCompleted with true only when the finish message is "CLOSE_FINISHED", and with
    /// false for any other message. A null callback is allowed. Nothing is called when the method
    /// exits early for lack of a video.
    /// </summary>
    public IEnumerator ShowVideo(Action<bool> videoCompleted) {
        Log("FyberManager/ShowVideo - IsVideoAvailable=" + IsVideoAvailable + ", IsShowingAd=" + IsShowingAd + ", videoAd is "+ (videoAd != null ? "not null" : "null"));

        if (videoAd == null || IsShowingAd) {
            Log("FyberManager/ShowVideo - no video ad is available for showing");
            yield break;
        }

        // Input stays off and the Push stays active for the whole video, until the finish callback
        // ends the loop below.
        ActivityManager.PushIgnoreNextOnResumeEventIfNoNewIntent();
        UICamera.DisableInput();

        Action<Ad> adStartedHandler = delegate (Ad ad) {
            if (ad.AdFormat != AdFormat.VIDEO) {
                return;
            }

            // Dropping the cached video on start makes IsVideoAvailable false, so a new
            // RequestVideo is needed before the next play.
            videoAd = null;
            Log("FyberManager/ShowVideo/adStartedHandler - ad.AdFormat=" + ad.AdFormat);
        };

		// Captured by adFinishedHandler. It stays false if the finish message differs, so an
		// incomplete play reports false.
		bool videoComplete = false;
        Action<AdResult> adFinishedHandler = delegate(AdResult adResult) {
            if (adResult.AdFormat != AdFormat.VIDEO) {
                return;
            }

			// Exact, case-sensitive string match on the SDK's result message.
			if(adResult.Message == "CLOSE_FINISHED"){
				videoComplete = true;
			}

            IsVideoShowing = false;

            Log("FyberManager/ShowVideo/adFinishedHandler - adResult.AdFormat=" + adResult.AdFormat + ", adResult.Message=" + adResult.Message + ", adResult.Status=" + adResult.Status);
        };

        // Set before Start() for the same reason as in ShowInterstitial: blocking concurrent Show
        // calls and not overwriting an early finish.
        IsVideoShowing = true;
   
        videoAd.WithCallback(new AdCallbackHandler(adStartedHandler, adFinishedHandler)).Start();

        Log("FyberManager/ShowVideo - show ad started");

        while (IsVideoShowing) {
            yield return null;
        }

        UICamera.EnableInput();
        ActivityManager.PopIgnoreNextOnResumeEventIfNoNewIntent();

		// Invoked only after input is restored and the Pop is done.
		if(videoCompleted != null)
			videoCompleted.Invoke(videoComplete);
    }

    #endregion

    #region OfferWall

    /// <summary>
    /// Same flow as RequestInterstitial, for AdFormat.OFFER_WALL.
    /// </summary>
    public IEnumerator RequestOfferWall() {
        Log("FyberManager/RequestOfferWall - IsRequestingOfferWall=" + IsRequestingOfferWall + ", IsOfferWallAvailable=" + IsOfferWallAvailable);

        if (IsRequestingOfferWall) {
            yield break;
        }

        // No format filter here; any request error clears offer-wall state.
        Action<RequestError> adRequestErrorHandler = delegate (RequestError error) {
            LogError("FyberManager/RequestOfferWall/adRequestErrorHandler - error.Description=" + error.Description);

            IsRequestingOfferWall = false;
            offerWallAd = null;
        };

        Action<Ad> adAvailableHandler = delegate (Ad ad) {
            if (ad.AdFormat != AdFormat.OFFER_WALL) {
                return;
            }
            
            offerWallAd = ad;            
            IsRequestingOfferWall = false;     

            Log("FyberManager/RequestOfferWall/adAvailableHandler - ad.AdFormat=" + ad.AdFormat);
        };

        Action<AdFormat> adNotAvailableHandler = delegate (AdFormat adFormat) {
            if (adFormat != AdFormat.OFFER_WALL) {
                return;
            }

            offerWallAd = null;
            IsRequestingOfferWall = false;

            Log("FyberManager/RequestOfferWall/adNotAvailableHandler - adFormat=" + adFormat);
        };

        IsRequestingOfferWall = true;

        ApplyFyberUser();

        // The requester gets its own RequestCallbackHandler, whose lambdas close over this
        // manager's fields.
        OfferWallRequester.Create()
            .WithCallback(new RequestCallbackHandler(adAvailableHandler, adNotAvailableHandler, adRequestErrorHandler))
            .Request();

        Log("FyberManager/RequestOfferWall - request started");

        while (IsRequestingOfferWall) {
            yield return null;
        }
    }

    /// <summary>
    /// Same show flow as ShowInterstitial. After the wall closes it also starts a currency check,
    /// whose result arrives later and asynchronously.
    /// </summary>
    public IEnumerator ShowOfferWall() {
        Log("FyberManager/ShowOfferWall - IsOfferWallAvailable=" + IsOfferWallAvailable + ", IsShowingAd=" + IsShowingAd + ", offerWallAd is "+ (offerWallAd != null ? "not null" : "null"));

        if (offerWallAd == null || IsShowingAd) {
            Log("FyberManager/ShowOfferWall - no offer wall is available for showing");
            yield break;
        }

        // Stays in effect until the offer wall's finish callback ends the wait loop.
        ActivityManager.PushIgnoreNextOnResumeEventIfNoNewIntent();
        UICamera.DisableInput();

        Action<Ad> adStartedHandler = delegate (Ad ad) {
            if (ad.AdFormat != AdFormat.OFFER_WALL) {
                return;
            }

            // Cleared on start, so IsOfferWallAvailable is false while the wall is open.
            offerWallAd = null;
            Log("FyberManager/ShowOfferWall/adStartedHandler - ad.AdFormat=" + ad.AdFormat);
        };

        Action<AdResult> adFinishedHandler = delegate(AdResult adResult) {
            if (adResult.AdFormat != AdFormat.OFFER_WALL) {
                return;
            }

            // Lets ShowOfferWall continue to restore input and check for currency.
            IsOfferWallShowing= false;

            Log("FyberManager/ShowOfferWall/adFinishedHandler - adResult.AdFormat=" + adResult.AdFormat + ", adResult.Message=" + adResult.Message + ", adResult.Status=" + adResult.Status);
        };

        // Set before Start() so IsShowingAd blocks other full-screen ads while the wall is up.
        IsOfferWallShowing= true;

        offerWallAd.WithCallback(new AdCallbackHandler(adStartedHandler, adFinishedHandler)).Start();
   
        Log("FyberManager/ShowOfferWall - show ad started");

        while (IsOfferWallShowing) {
            yield return null;
        }

        UICamera.EnableInput();
        ActivityManager.PopIgnoreNextOnResumeEventIfNoNewIntent();

        // Check for currency on close of Offerwall
        CheckForCurrencyReward(false);
    }

    /// <summary>
    /// Returns at once; the success handler runs later from the SDK. With isFreshInstall true the
    /// delta is only logged, not added. Example: total 10, DeltaOfCoins 25, not a fresh install
    /// gives 35, which is then saved.
    /// </summary>
    public void CheckForCurrencyReward(bool isFreshInstall = false) {
        // Errors are only logged; the coin total is left unchanged.
        Action<RequestError> requestErrorHander = delegate(RequestError re) {
            Log("FyberManager/RequestCurrencyReward/requestErrorHander - Description=" + re.Description);
        };

        Action<VirtualCurrencyErrorResponse> currencyErrorHandler = delegate(VirtualCurrencyErrorResponse ce) {
            Log("FyberManager/RequestCurrencyReward/currencyErrorHandler - Message=" + ce.Message);
        };

        Action<VirtualCurrencyResponse> currencySuccessHandler = delegate(VirtualCurrencyResponse cs) {
            Log("FyberManager/RequestCurrencyReward/currencySuccessHandler - CurencyAmount=" + cs.DeltaOfCoins + " IsFreshInstall=" + isFreshInstall);

            if(!isFreshInstall) {
                // The delta is cast to int before it is added to the running total.
                OfferWallRewardedCoins += (int)cs.DeltaOfCoins;
                SavePersistedOfferWallReward();
            }
        };

        // Each check creates a new requester and callback handler.
        VirtualCurrencyRequester.Create()
        .WithCallback(new OfferWallVirtualCurrencyCallbackHandler(requestErrorHander, currencyErrorHandler, currencySuccessHandler ))
        .Request();
    }

    /// <summary>
    /// Stores the whole running total under a fixed key, so the value survives a restart.
    /// </summary>
    public void SavePersistedOfferWallReward() {
        SynetroPlayerPrefs.SetInt("FyberManagerPersistedOfferWallReward", OfferWallRewardedCoins);
    }

    /// <summary>
    /// Adds the stored value to the in-memory total, with 0 used when the key is absent.
    /// </summary>
    public void LoadPersistedOfferWallReward() {
        OfferWallRewardedCoins += SynetroPlayerPrefs.GetInt("FyberManagerPersistedOfferWallReward", 0);
    }

    /// <summary>
    /// Zeroes the total and persists the zero right away.
    /// </summary>
    public void ResetOfferWallReward() {
        OfferWallRewardedCoins = 0;
        SavePersistedOfferWallReward();
    }

    #endregion

    #region Banner

    /// <summary>
    /// Same flow as the other request coroutines, for AdFormat.BANNER, with one network size per ad
    /// network attached to the request.
    /// </summary>
    public IEnumerator RequestBanner() {
        Log("FyberManager/RequestBanner - IsRequestingBanner=" + IsRequestingBanner + ", IsBannerAvailable=" + IsBannerAvailable);

        if (IsRequestingBanner) {
            yield break;
        }

        Action<RequestError> adRequestErrorHandler = delegate (RequestError error) {
            LogError("FyberManager/RequestBanner/adRequestErrorHandler - error.Description=" + error.Description);

            IsRequestingBanner = false;
            bannerAd = null;
        };

        Action<Ad> adAvailableHandler = delegate (Ad ad) {
            if (ad.AdFormat != AdFormat.BANNER) {
                return;
            }
            
            // Kept as BannerAd so ShowBanner and DestroyBanner can make banner-specific calls.
            bannerAd = (BannerAd)ad;            
            IsRequestingBanner = false;     

            Log("FyberManager/RequestBanner/adAvailableHandler - ad.AdFormat=" + ad.AdFormat);
        };

        Action<AdFormat> adNotAvailableHandler = delegate (AdFormat adFormat) {
            if (adFormat != AdFormat.BANNER) {
                return;
            }

            bannerAd = null;
            IsRequestingBanner = false;

            Log("FyberManager/RequestBanner/adNotAvailableHandler - adFormat=" + adFormat);
        };

        IsRequestingBanner = true;

        ApplyFyberUser();

        // Both sizes depend on SystemInfoHelper.IsTablet(), read when the request is built.
        BannerRequester.Create()
                        .WithCallback(new RequestCallbackHandler(adAvailableHandler, adNotAvailableHandler, adRequestErrorHandler))
                        .WithNetworkSize(AdMobNetworkBannerSize)
                        .WithNetworkSize(FacebookNetworkBannerSize)
                        .Request();  

        Log("FyberManager/RequestBanner - request started");

        while (IsRequestingBanner) {
            yield return null;
        }
    }

    /// <summary>
    /// Synchronous, unlike the full-screen formats. The banner stays in bannerAd after Start so
    /// DestroyBanner can remove it. A repeat call while showing does nothing.
    /// </summary>
    public void ShowBanner() {
        Log("FyberManager/ShowBanner - IsBannerAvailable=" + IsBannerAvailable + ", bannerAd is " + (bannerAd != null ? "not null" : "null"));

        if (!IsBannerAvailable || IsBannerShowing) {
            Log("FyberManager/ShowBanner - no banner is available for showing");
            return;
        }

        // Only banner errors reach the app, through BannerErrorCallback; IsBannerShowing stays
        // true until DestroyBanner.
        Action<BannerAd, string> OnAdError = delegate(BannerAd ad, string s) {
            if(BannerErrorCallback != null) {
                BannerErrorCallback();
            }
        };

        // Set before Start() so a repeat ShowBanner during start-up is rejected.
        IsBannerShowing = true;

        bannerAd
            .WithBannerAdCallback(new BannerAdCallbackHandler(OnAdError))
            .Start();

        Log("FyberManager/ShowBanner - show ad started" + bannerAd);
    }

    /// <summary>
    /// Destroys and forgets the banner, so a new RequestBanner is needed before ShowBanner works
    /// again. The showing flag is cleared even when no banner exists.
    /// </summary>
    public void DestroyBanner() {
        if (IsBannerAvailable) {
            bannerAd.Destroy();
            bannerAd = null;
        }

        IsBannerShowing = false;
    }

    #endregion

    #region Native exceptions catching

    /// <summary>
    /// Raised with the SDK's message by OnNativeExceptionReceivedFromSDK.
    /// </summary>
    public event Action<string> OnNativeExceptionEvent;

    /// <summary>
    /// Logs the message first; forwarding happens only when subscribers exist.
    /// </summary>
    private void OnNativeExceptionReceivedFromSDK(string message) {
        Log("FyberManager/OnNativeExceptionReceivedFromSDK - message=" + message);

        if (OnNativeExceptionEvent != null) {
            OnNativeExceptionEvent(message);
        }
    }
    #endregion

    #region Callback handlers

    /// <summary>
    /// Adapts three delegates to the SDK's request callback. Each request gets its own instance,
    /// and GetHashCode in the logs tells instances apart. The delegates are called without null
    /// checks, so all three must be supplied.
    /// </summary>
    private class RequestCallbackHandler : RequestCallback, Callback {
        public RequestCallbackHandler(Action<Ad> onAdAvailable, Action<AdFormat> onAdNotAvailable, Action<RequestError> onRequestError) {
            Log("FyberManager/RequestCallbackHandler/ctor [" + GetHashCode() + "]");

            this.onAdAvailable = onAdAvailable;
            this.onAdNotAvailable = onAdNotAvailable;
            this.onRequestError = onRequestError;
        }

        public void OnAdAvailable(Ad ad) {
            Log("FyberManager/RequestCallbackHandler/OnAdAvailable [" + GetHashCode() + "] - ad.AdFormat=" + ad.AdFormat);
            onAdAvailable(ad);
        }

        public void OnAdNotAvailable(AdFormat adFormat) {
            Log("FyberManager/RequestCallbackHandler/OnAdNotAvailable [" + GetHashCode() + "] - adFormat=" + adFormat);
            onAdNotAvailable(adFormat);
        }

        public void OnRequestError(RequestError error) {
            Log("FyberManager/RequestCallbackHandler/OnRequestError [" + GetHashCode() + "] - error.Description=" + error.Description);
            onRequestError(error);
        }

        private Action<Ad> onAdAvailable;
        private Action<AdFormat> onAdNotAvailable;
        private Action<RequestError> onRequestError;
    }

    /// <summary>
    /// Adapter for show callbacks: started and finished. Both delegates are called without null
    /// checks.
    /// </summary>
    private class AdCallbackHandler : AdCallback {
        public AdCallbackHandler(Action<Ad> onAdStarted, Action<AdResult> onAdFinished) {
            Log("FyberManager/AdCallbackHandler/ctor [" + GetHashCode() + "]");

            this.onAdStarted = onAdStarted;
            this.onAdFinished = onAdFinished;
        }

        public void OnAdStarted(Ad ad) {
            Log("FyberManager/AdCallbackHandler/OnAdStarted [" + GetHashCode() + "] - ad.AdFormat=" + ad.AdFormat);
            onAdStarted(ad);
        }

        public void OnAdFinished(AdResult adResult) {
            Log("FyberManager/AdCallbackHandler/OnAdFinished [" + GetHashCode() + "] - adResult.AdFormat=" + adResult.AdFormat
                + ", adResult.Message=" + adResult.Message
                + ", adResult.Status=" + adResult.Status);

            onAdFinished(adResult);
        }

        private Action<Ad> onAdStarted;
        private Action<AdResult> onAdFinished;
    }

    /// <summary>
    /// Adapter for the virtual-currency check; all three delegates must be non-null because they
    /// are called directly.
    /// </summary>
    private class OfferWallVirtualCurrencyCallbackHandler : VirtualCurrencyCallback, Callback {
        public OfferWallVirtualCurrencyCallbackHandler(Action<RequestError> onRequestError, Action<VirtualCurrencyErrorResponse> onError, Action<VirtualCurrencyResponse> onSuccess)  {
            Log("FyberManager/OfferWallVirtualCurrencyCallbackHandler/ Created Handler");
            this.onRequestError = onRequestError;
            this.onError = onError;
            this.onSuccess = onSuccess;
        }

        public void OnRequestError(RequestError error) {
            Log("FyberManager/OfferWallVirtualCurrencyCallbackHandler/OnRequestError [" + error.Description + "]");
            onRequestError(error);
        }

        /// <summary>
        /// The response's error type is logged alongside its message before forwarding.
        /// </summary>
        public void OnError(VirtualCurrencyErrorResponse response) {
            Log("FyberManager/AdCallbackHandler/OnError [" + response.Type + 
                "] - adResult.Message=" + response.Message);

            onError(response);
        }

        /// <summary>
        /// Currency name and delta are logged, then forwarded to CheckForCurrencyReward's success
        /// handler.
        /// </summary>
        public void OnSuccess(VirtualCurrencyResponse response) {
            Log("FyberManager/AdCallbackHandler/OnSuccess [" + response.CurrencyName + 
                "] - adResult.Message=" + response.DeltaOfCoins);
            
            onSuccess(response);
        }

        private Action<RequestError> onRequestError;
        private Action<VirtualCurrencyErrorResponse> onError;
        private Action<VirtualCurrencyResponse> onSuccess;
    }

    /// <summary>
    /// Only OnAdError does anything; the other members are empty interface implementations. Unlike
    /// the other adapters, its delegate is null-checked.
    /// </summary>
    private class BannerAdCallbackHandler : BannerAdCallback {
        public Action<BannerAd, string> onAdError; 

        public BannerAdCallbackHandler(Action<BannerAd, string> onAdError)
        {
            this.onAdError = onAdError;
        }

        public void OnAdError(BannerAd ad, string error) {
            Log("FyberManager/BannerAdCallbackHandler/OnAdError [" + GetHashCode() + "] - ad.AdFormat=" + ad.AdFormat);
            if (onAdError != null) {
                onAdError(ad, error);
            }
        }
        public void OnAdLoaded(BannerAd ad) { }
        public void OnAdClicked(BannerAd ad) { }
        public void OnAdLeftApplication(BannerAd ad) { }
        public void OnAdWillPresentModalView(BannerAd ad) { }
        public void OnAdDidDismissModalView(BannerAd ad) { }
    }

    #endregion

    #region External settings dependencies

    /// <summary>
    /// Implemented elsewhere. IsPayingUser is read in the constructor's log and before every
    /// request.
    /// </summary>
    public interface IFyberUserSettings {
        bool IsPayingUser { get; }
    }

    #endregion
}
