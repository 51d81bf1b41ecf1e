/*
 * Sells the ad-free pack as an in-app purchase and closes with the result. ViewLoad resolves the
 * shop item, builds analytics data from the current level session and puts the price into the
 * button text. A purchase click runs Buy on a fiber. Buy blocks input, hands the analytics data to
 * the shop manager, waits for the store callback and closes with 1 on success. It closes with 0 on
 * failure or when no product exists.
 */
using System.Collections;

using Fibers;

using UnityEngine;

using VelviNia.Foundation;

public class NoAdsPackView : UIView
{
    public UILabel buyButtonDescription;
    protected int purchaseResult;

    ShopItem shopItem;
    /// <summary>
    /// True while Buy runs, so Dismiss and PurchaseClicked ignore clicks and a second purchase or a
    /// mid-purchase close cannot start.
    /// </summary>
    protected bool blockInput;

    protected CoinShopDataForAnalytics coinShopDataForAnalytics;

    readonly Fiber purchaseFiber = new Fiber();

    protected override void ViewLoad (params object[] parameters)
    {
        shopItem = GetShopItem();
        coinShopDataForAnalytics = new CoinShopDataForAnalytics()
        {
            location = CoinShopLaunchLocation.NoAdsPack,
            levelId = ManagerRepository.Get<LevelSession>().LevelId,
            isGateLevel = ManagerRepository.Get<LevelSession>().IsGateLevel
        };
        purchaseResult = 0;
        buyButtonDescription.text = string.Format(L.Get("Remove ads {0}"), shopItem.FormattedPricePreferIAP);
    }

    protected override void ViewWillDisappear()
    {
        purchaseFiber.Terminate();
    }

    ShopItem GetShopItem()
    {
        return ManagerRepository.Get<ShopManager>().GetShopItem(ShopItemType.AdFreePeriodEndPack);
    }

    IEnumerator Buy()
    {
        blockInput = true;

        var iapManager = ManagerRepository.Get<InAppPurchaseManager>();
        var product = iapManager.GetProductForIdentifier(shopItem.FullIAPIdentifier);

        bool success = false;

        if (product != null) {
            // Yields an exit callback that resets the shop manager's purchase analytics data to
            // null; it is registered before the data is set below.
            yield return new Fiber.OnExit(()=> {
                ManagerRepository.Get<ShopManager>().SetCurrentPurchaseCoinShopDataForAnalytics(null);
            });
            ManagerRepository.Get<ShopManager>().SetCurrentPurchaseCoinShopDataForAnalytics(coinShopDataForAnalytics);

            yield return iapManager.DoInAppPurchase(product, 
			                                        (resultPurchaseSessionId, resultTransactionId, resultStatus) => { success = (resultStatus == InAppPurchaseStatus.Succeeded); });
        }

        purchaseResult = success ? 1 : 0;
        blockInput = false;
        DismissView();
    }

    void Dismiss(UIEvent e)
    {
        if (!blockInput)
        {
            DismissView();
        }
    }

    void DismissView()
    {
        Close(purchaseResult);
    }

    void PurchaseClicked(UIEvent e)
    {
        if (!blockInput)
        {
            purchaseFiber.Start(Buy());
        }
    }
}
