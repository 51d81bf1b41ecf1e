using System.Collections;
using Fibers;
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// Offered when a level is lost: buy more play with coins (parameter 0: the ShopItemType,
/// Continue for moves or ResetBombs for exploded bombs). Closes with 0 to give up, 1 when the
/// continue was bought.
/// </summary>
public class PurchaseContinueView : UIView
{
    /// <summary>
    /// Coin price when the shop config has no item for the continue.
    /// </summary>
    protected const int DefaultPrice = 900;

    [SerializeField] protected UILabel titleLabel;
    [SerializeField] protected UILabel messageLabel;
    [SerializeField] protected UILabel priceLabel;

    protected ShopItemType itemType;
    protected ShopItem item;
    private readonly Fiber purchaseFiber = new Fiber();

    /// <summary>
    /// What the view closes with after a purchase.
    /// </summary>
    protected virtual int BoughtResult
    {
        get { return 1; }
    }

    protected int Price
    {
        get { return item != null && item.CurrencyPrice > 0 ? item.CurrencyPrice : DefaultPrice; }
    }

    protected override void ViewLoad(object[] parameters)
    {
        itemType = parameters != null && parameters.Length > 0 && parameters[0] is ShopItemType ? (ShopItemType)parameters[0] : ShopItemType.Continue;
        item = ManagerRepository.Get<ShopManager>().GetShopItem(itemType);
        bool bombs = itemType == ShopItemType.ResetBombs || itemType == ShopItemType.SpecialResetBombs;
        titleLabel.text = bombs ? L.Get("A bomb exploded!") : L.Get("Out of moves!");
        messageLabel.text = bombs ? L.Get("Reset the bombs and get 5 extra moves?") : L.Get("Get 5 extra moves and keep playing?");
        priceLabel.text = Price.ToString();
    }

    protected override void ViewWillDisappear()
    {
        purchaseFiber.Terminate();
    }

    void Update()
    {
        if (!IsClosing && purchaseFiber.IsTerminated && UIViewManager.Instance.IsEscapeKeyDownAndAvailable(gameObject.layer))
        {
            Close(0);
        }
    }

    protected void BuyClicked(UIEvent e)
    {
        if (!IsClosing && purchaseFiber.IsTerminated)
        {
            purchaseFiber.Start(Buy());
        }
    }

    protected void CloseClicked(UIEvent e)
    {
        if (!IsClosing && purchaseFiber.IsTerminated)
        {
            Close(0);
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
        yield return PurchaseProgressView.BuyWithCoins(item, Price, analyticsData, "Shop|" + itemType, ok => bought = ok);
        if (bought)
        {
            if (item != null)
            {
                ManagerRepository.Get<ShopManager>().HandleShopItemBought(item, analyticsData);
            }
            Close(BoughtResult);
        }
        else
        {
            messageLabel.text = L.Get("Not enough coins.");
        }
    }
}
