/*
 * A popup whose result, passed through Close, is a FreeGoodiesInfo. Escape or "no thanks" gives
 * both flags false. A watched rewarded video sets gotFreeBee. A successful coin purchase sets both
 * flags. A single Fiber runs either the video flow or the purchase flow. Every input checks that
 * the fiber has ended and the view is not closing, so only one flow runs at a time and nothing can
 * dismiss the view in the middle of one. The fiber is terminated when the view starts to
 * disappear.
 */
using System.Collections;
using Fibers;
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// At a level's start, offers a free helper for watching a video, or for coins. Closes with a
/// FreeGoodiesInfo saying whether the helper was earned and whether it was paid for.
/// </summary>
public class FreeGoodiesView : UIView
{
    public class FreeGoodiesInfo
    {
        public bool gotFreeBee;
        public bool paidForFreeBee;
    }

    /// <summary>
    /// The coin cost. It is shown in priceLabel and is also the amount charged in Buy.
    /// </summary>
    private const int CoinPrice = 100;

    [SerializeField] private UILabel messageLabel;
    [SerializeField] private UILabel priceLabel;

    private readonly Fiber fiber = new Fiber();

    protected override void ViewLoad(object[] parameters)
    {
        messageLabel.text = L.Get("Watch a video and get a free helper!");
        priceLabel.text = CoinPrice.ToString();
    }

    protected override void ViewWillDisappear()
    {
        fiber.Terminate();
    }

    void Update()
    {
        // Escape closes the view as declined, but only while no flow is running.
        if (!IsClosing && fiber.IsTerminated && UIViewManager.Instance.IsEscapeKeyDownAndAvailable(gameObject.layer))
        {
            Close(new FreeGoodiesInfo());
        }
    }

    protected void WatchVideoClicked(UIEvent e)
    {
        if (!IsClosing && fiber.IsTerminated)
        {
            fiber.Start(WatchVideo());
        }
    }

    protected void BuyClicked(UIEvent e)
    {
        if (!IsClosing && fiber.IsTerminated)
        {
            fiber.Start(Buy());
        }
    }

    protected void NoThanksClicked(UIEvent e)
    {
        if (!IsClosing && fiber.IsTerminated)
        {
            Close(new FreeGoodiesInfo());
        }
    }

    private IEnumerator WatchVideo()
    {
        bool watched = false;
        // The callback sets watched, and the value is read only after the ad flow has finished.
        yield return ManagerRepository.Get<AdManager>().ShowRewardedVideo(result => watched = result);
        if (watched)
        {
            Analytics.Instance.LogUserWatchedExtraMovesFreeBee();
            Close(new FreeGoodiesInfo { gotFreeBee = true });
        }
        else
        {
            // On failure the view stays open and shows a message. The fiber then ends, so the
            // buttons respond again.
            messageLabel.text = L.Get("No video right now. Try again later.");
        }
    }

    private IEnumerator Buy()
    {
        var analyticsData = new CoinShopDataForAnalytics
        {
            location = CoinShopLaunchLocation.InGame,
            levelId = ManagerRepository.Get<LevelSession>().LevelId,
            isGateLevel = ManagerRepository.Get<LevelSession>().IsGateLevel
        };
        bool bought = false;
        yield return PurchaseProgressView.BuyWithCoins(null, CoinPrice, analyticsData, "FreeGoodies", ok => bought = ok);
        // A failed or cancelled purchase leaves the view open with no message.
        if (bought)
        {
            Close(new FreeGoodiesInfo { gotFreeBee = true, paidForFreeBee = true });
        }
    }
}
