/*
 * Shows the no-ads trial offer with the subscription price and closes with 1 for activate or 0 for
 * dismiss, leaving the follow-up to the caller.
 */
using VelviNia.Foundation;

using UnityEngine;

public class NoAdsTrialView : UIView
{
    [SerializeField]
    UILabel price;
    [SerializeField]
    UILabel subtitle;
    [SerializeField]
    GameObject noTrialButton;

    protected override void ViewLoad (params object[] parameters) {
        var shopItem = ManagerRepository.Get<ShopManager>().GetShopItem(ShopItemType.NoAdsSubscription);
        var product = ManagerRepository.Get<InAppPurchaseManager>().GetProductForIdentifier(shopItem.FullIAPIdentifier);

        // Without a store product the price label keeps whatever text it already had.
        if (product != null)
        {
            price.text = product.FormattedPrice;
        }

        bool isNoTrialButtonVisible = false;
        // An optional bool first parameter shows the no-trial button and the shorter subtitle; if
        // it is missing or false, the ad-thanks subtitle is used.
        if (parameters.Length > 0)
        {
            isNoTrialButtonVisible = (bool)parameters[0];
        }

        if (isNoTrialButtonVisible)
        {
            noTrialButton.SetActive(true);
            subtitle.text = L.Get("\"We rely on ads to create great games for you\"");
        }
        else
        {
            noTrialButton.SetActive(false);
            subtitle.text = L.Get("\"Thank you for watching an ad! We rely on ads to create great games for you\"");
        }
    }

    void OnActivateButtonClicked(UIEvent _)
    {
        Close(1);
    }

    void Dismiss(UIEvent _)
    {
        Close(0);
    }
}
