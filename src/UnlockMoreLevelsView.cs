using System.Collections;
using Fibers;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;

/// <summary>
/// The gate at the end of a map section. Parameters: [0] the gate's level index on the main map.
/// Play starts the gate's quest level; Unlock opens the gate at once for the coins of the
/// UnlockLevels shop item (with too few coins the shop opens first).
/// </summary>
public class UnlockMoreLevelsView : UIView
{
    public UILabel titleLabel;
    public UILabel descriptionLabel;
    public UILabel priceLabel;

    private LevelProxy gate;
    private ShopItem unlockItem;
    private readonly Fiber unlockFiber = new Fiber();

    protected override void ViewLoad(object[] parameters)
    {
        int gateIndex = (int)parameters[0];
        gate = ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>((MapIdentifier)"Main").GetLevel(gateIndex);
        unlockItem = ManagerRepository.Get<ShopManager>().GetShopItem(ShopItemType.UnlockLevels);

        titleLabel.text = L.Get("Unlock more levels");
        descriptionLabel.text = L.Get("Play the quest to open the next levels, or unlock them now.");
        priceLabel.text = unlockItem != null ? unlockItem.CurrencyPrice.ToString() : string.Empty;
    }

    protected override void ViewWillDisappear()
    {
        unlockFiber.Terminate();
    }

    void PlayClicked(UIEvent e)
    {
        if (!unlockFiber.IsTerminated)
        {
            return;
        }

        Close(0);
        var flowParameters = new GameFlow.LevelFlowParameters
        {
            levelProxy = gate,
            levelIndex = gate.Index,
            titleText = L.Get("Gate"),
            numberOfStars = gate.Stars,
            previousPoints = gate.Points,
            levelType = GameFlow.LevelType.Gate,
        };
        GameFlow.StartNewGameFlow(flowParameters);
    }

    void UnlockClicked(UIEvent e)
    {
        if (unlockItem != null && unlockFiber.IsTerminated)
        {
            unlockFiber.Start(Unlock());
        }
    }

    IEnumerator Unlock()
    {
        var userSettingsManager = ManagerRepository.Get<UserSettingsManager>();
        int price = unlockItem.CurrencyPrice;
        var analyticsData = new CoinShopDataForAnalytics() { location = CoinShopLaunchLocation.MapView, levelId = gate.Index, isGateLevel = false };

        if (!userSettingsManager.HasEnoughCoins(price))
        {
            var vs = UIViewManager.Instance.ShowView<ShopView>(price - userSettingsManager.GetCoins(), analyticsData);
            yield return vs.WaitForClose();
            if (!userSettingsManager.HasEnoughCoins(price))
            {
                yield break;
            }
        }

        userSettingsManager.SubCoins(price, "Gate|Unlock");
        Analytics.Instance.LogCoinsUsed(analyticsData, price, unlockItem.Title);
        ManagerRepository.Get<GateManager>().UnlockGate();
        // The progression runs on its own fiber: closing this view ends this one.
        new Synetro.Gates.GateHelper().StartDoUnlockedProgression();
        Close(1);
    }

    void CloseClicked(UIEvent e)
    {
        if (unlockFiber.IsTerminated)
        {
            Close(0);
        }
    }
}
