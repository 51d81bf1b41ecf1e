using System;
using System.Collections;
using Fibers;
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// Buys one shop item with coins (parameter 0: the ShopItem, parameter 1: the
/// CoinShopDataForAnalytics of the opener). Buy spends the coins and grants the item through the
/// ShopManager; without enough coins the coin shop opens first. Closes with 1 when the item was
/// bought and 0 otherwise.
/// </summary>
public class PurchaseProgressView : UIView
{
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel priceLabel;
    [SerializeField] private UILabel messageLabel;
    [SerializeField] private UISprite icon;

    private ShopItem item;
    private CoinShopDataForAnalytics analyticsData;
    private readonly Fiber purchaseFiber = new Fiber();

    protected override void ViewLoad(object[] parameters)
    {
        item = parameters != null && parameters.Length > 0 ? parameters[0] as ShopItem : null;
        analyticsData = parameters != null && parameters.Length > 1 ? parameters[1] as CoinShopDataForAnalytics : null;
        titleLabel.text = item != null ? L.Get(item.Title ?? string.Empty) : string.Empty;
        priceLabel.text = item != null ? item.CurrencyPrice.ToString() : string.Empty;
        messageLabel.text = item == null ? L.Get("This item is not for sale.") : string.Empty;
        if (item != null)
        {
            icon.SpriteName = ManagerRepository.Get<ShopManager>().GetIconNameFromShopItem(item.Type);
        }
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
        if (IsClosing || !purchaseFiber.IsTerminated || item == null)
        {
            return;
        }
        purchaseFiber.Start(Buy());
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
        bool bought = false;
        yield return BuyWithCoins(item, item.CurrencyPrice, analyticsData, "Shop|" + item.Type, ok => bought = ok);
        if (bought)
        {
            ManagerRepository.Get<ShopManager>().HandleShopItemBought(item, analyticsData);
            Close(1);
        }
        else
        {
            messageLabel.text = L.Get("Not enough coins.");
        }
    }

    /// <summary>
    /// Spends price coins, opening the coin shop first when the player has too few; done gets
    /// whether the coins were spent. Items without a coin price cannot be bought this way.
    /// </summary>
    public static IEnumerator BuyWithCoins(ShopItem item, int price, CoinShopDataForAnalytics analyticsData, string causeTag, Action<bool> done)
    {
        UserSettingsManager userSettings = ManagerRepository.Get<UserSettingsManager>();
        if (price <= 0)
        {
            done(false);
            yield break;
        }
        if (!userSettings.HasEnoughCoins(price))
        {
            var shop = UIViewManager.Instance.ShowView<ShopView>(price - userSettings.GetCoins(), analyticsData);
            yield return shop.WaitForClose();
            if (!userSettings.HasEnoughCoins(price))
            {
                done(false);
                yield break;
            }
        }
        userSettings.SubCoins(price, causeTag);
        Analytics.Instance.LogCoinsUsed(analyticsData, price, item != null ? item.Title : causeTag);
        done(true);
    }
}
