using System.Collections;
using Fibers;
using VelviNia.Foundation;

/// <summary>
/// Shown instead of a level when the player has no lives: the time until the next life, a refill
/// of all lives for coins (the ExtraLives shop item) and, when its timer allows, one life for
/// watching a video (WatchVideoEarnLifeManager); beside them the unlimited lives offer
/// (UnlimitedLivesView). Parameters: [0] true for the tournament's own lives (ExtraTournamentLives;
/// no video, no unlimited lives). Closes with 1 when lives were given, else 0.
/// </summary>
public class NoMoreLivesView : UIView
{
    public UILabel titleLabel;
    public UILabel timerLabel;
    public UILabel priceLabel;
    public UILabel messageLabel;
    public UILabel videoTimerLabel;

    protected bool isTournament;
    protected ShopItem refillItem;
    readonly Fiber purchaseFiber = new Fiber();

    protected override void ViewLoad(object[] parameters)
    {
        isTournament = parameters != null && parameters.Length > 0 && parameters[0] is bool && (bool)parameters[0];
        refillItem = ManagerRepository.Get<ShopManager>().GetShopItem(isTournament ? ShopItemType.ExtraTournamentLives : ShopItemType.ExtraLives);

        titleLabel.text = Title;
        priceLabel.text = refillItem != null ? refillItem.CurrencyPrice.ToString() : string.Empty;
        messageLabel.text = string.Empty;
        UpdateTimer();
    }

    protected virtual string Title
    {
        get { return L.Get("Out of lives!"); }
    }

    protected override void ViewWillDisappear()
    {
        purchaseFiber.Terminate();
    }

    void Update()
    {
        UpdateTimer();
    }

    void UpdateTimer()
    {
        if (isTournament)
        {
            timerLabel.text = string.Empty;
            videoTimerLabel.text = string.Empty;
            return;
        }

        string timeLeft = ManagerRepository.Get<LivesManager>().GetTimeLeftString();
        timerLabel.text = string.IsNullOrEmpty(timeLeft) ? string.Empty : string.Format(L.Get("Next life in {0}"), timeLeft);
        videoTimerLabel.text = ManagerRepository.Get<WatchVideoEarnLifeManager>().GetTimeLeftString();
    }

    void WatchVideoClicked(UIEvent e)
    {
        if (!isTournament && purchaseFiber.IsTerminated && !ManagerRepository.Get<WatchVideoEarnLifeManager>().IsTimerActive())
        {
            purchaseFiber.Start(WatchVideo());
        }
    }

    /// <summary>
    /// A video watched to its end gives one life and starts the wait for the next video.
    /// </summary>
    IEnumerator WatchVideo()
    {
        bool watched = false;
        yield return ManagerRepository.Get<AdManager>().ShowRewardedVideo(completed => watched = completed);
        if (!watched)
        {
            messageLabel.text = L.Get("No video right now.");
            yield break;
        }

        ManagerRepository.Get<WatchVideoEarnLifeManager>().VideoWasShown();
        ManagerRepository.Get<UserSettingsManager>().Lives += 1;
        Close(1);
    }

    void RefillClicked(UIEvent e)
    {
        if (refillItem != null && purchaseFiber.IsTerminated)
        {
            purchaseFiber.Start(Refill());
        }
    }

    /// <summary>
    /// Pays the refill in coins; with too few coins the shop opens for the difference first.
    /// </summary>
    IEnumerator Refill()
    {
        var userSettingsManager = ManagerRepository.Get<UserSettingsManager>();
        int price = refillItem.CurrencyPrice;
        var analyticsData = new CoinShopDataForAnalytics() { location = CoinShopLaunchLocation.MapView, levelId = -1 };

        if (!userSettingsManager.HasEnoughCoins(price))
        {
            var vs = UIViewManager.Instance.ShowView<ShopView>(price - userSettingsManager.GetCoins(), analyticsData);
            yield return vs.WaitForClose();
            if (!userSettingsManager.HasEnoughCoins(price))
            {
                messageLabel.text = L.Get("Not enough coins.");
                yield break;
            }
        }

        userSettingsManager.SubCoins(price, "Lives|Refill");
        Analytics.Instance.LogCoinsUsed(analyticsData, price, refillItem.Title);
        ManagerRepository.Get<ShopManager>().HandleShopItemBought(refillItem, analyticsData);
        Close(1);
    }

    void UnlimitedLivesClicked(UIEvent e)
    {
        if (!isTournament && purchaseFiber.IsTerminated)
        {
            UIViewManager.Instance.ShowView<UnlimitedLivesView>();
        }
    }

    void CloseClicked(UIEvent e)
    {
        if (purchaseFiber.IsTerminated)
        {
            Close(0);
        }
    }

    void Dismiss(UIEvent e)
    {
        CloseClicked(e);
    }
}
