/*
 * Offers the no-ads subscription. ViewLoad looks up the store product, fills the price texts and
 * subtitle, and shows either the trial-active or no-trial layout, moving the subtitle label into
 * that layout's container. With no product, ViewLoad stops early and ViewDidAppear closes the
 * view. While a trial is active, Update refreshes the timer every frame. The activate button runs
 * the purchase on a pooled fiber and closes with 1 on success or 0 otherwise.
 */
using System.Collections;

using UnityEngine;

using Fibers;

using VelviNia.Foundation;

public class NoAdsSubscriptionView : UIView
{
    [SerializeField, Header("Common")]
    UILabel price;
    [SerializeField]
    UILabel priceItem;
    [SerializeField]
    UILabel subtitleLabel;

    [Header("No Trial"), SerializeField]
    GameObject noTrialPivot;
    [SerializeField]
    Transform noTrialSubtitleContainer;

    [Header("Active Trial"), SerializeField]
    GameObject activeTrialPivot;
    [SerializeField]
    UILabel trialTimer;
    [SerializeField]
    Transform activeTrialSubtitleContainer;

    bool isTrialActive;
    InAppProduct product;

    protected override void ViewLoad (params object[] parameters)
    {
        var shopItem = ManagerRepository.Get<ShopManager>().GetShopItem(ShopItemType.NoAdsSubscription);
        product = ManagerRepository.Get<InAppPurchaseManager>().GetProductForIdentifier(shopItem.FullIAPIdentifier);
        // Returns before touching any label; ViewDidAppear then closes the view because product is
        // still null.
        if (product == null) {
            return;
        }
        price.text = product.FormattedPrice;
        priceItem.text = string.Format(L.Get("{0} days auto-renewing subscription for {1}"), product.Amount, product.FormattedPrice);
        var subtitle = L.Get("\"We rely on ads to create great games for you\"");
        // An optional first parameter, cast to bool, selects the alternative subtitle when true; a
        // non-bool value throws on the cast.
        if (parameters.Length > 0)
        { 
            var withCelebrationBee = (bool) parameters[0];
            if (withCelebrationBee)
            {
                subtitle = L.Get("Do not lose your ad-free experience, subscribe now!");
            }
        }
        
        subtitleLabel.text = subtitle;

        isTrialActive = ManagerRepository.Get<AdFreePeriodEndManager>().IsTrialActive;
        if (isTrialActive)
        {
            noTrialPivot.SetActive(false);
            activeTrialPivot.SetActive(true);
            // Set once here, then overwritten every frame by Update, which uses a different
            // manager call.
            trialTimer.text = ManagerRepository.Get<AdFreePeriodEndManager>().GetRemainingTimeOnAdFreePeriodEndPack();

            // SetParent with false keeps local coordinates, and zeroing localPosition puts the
            // label at the container's origin.
            subtitleLabel.transform.SetParent(activeTrialSubtitleContainer, false);
            subtitleLabel.transform.localPosition = Vector3.zero;
        }
        else
        {
            noTrialPivot.SetActive(true);
            activeTrialPivot.SetActive(false);

            subtitleLabel.transform.SetParent(noTrialSubtitleContainer, false);
            subtitleLabel.transform.localPosition = Vector3.zero;
        }
    }

    protected override void ViewDidAppear () {
        if (product == null) {
            Close();
        }
    }

    void OnActivateButtonClicked(UIEvent _)
    {
        FiberCtrl.Pool.Run(PurchaseSubscription());
    }

    void OnFAQButtonClicked(UIEvent e) {
    }

    void Update()
    {
        if (isTrialActive)
        {
            trialTimer.text = ManagerRepository.Get<AdFreePeriodEndManager>().GetRemainingTrialTimeAsString();
        }
    }

    IEnumerator PurchaseSubscription()
    {
        bool success = false;

        yield return ManagerRepository.Get<InAppPurchaseManager>().DoInAppPurchase(
            product,
            (purchaseSessionId, transactionId, resultStatus) => { success = (resultStatus == InAppPurchaseStatus.Succeeded); });

        Close(success ? 1 : 0);
    }

    void OnInfoButtonClicked(UIEvent _) {
        UIViewManager.Instance.ShowView<SubscriptionInfoView>(product);
    }

    void Dismiss(UIEvent e) {
        Close(0);
    }
}
