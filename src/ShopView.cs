using System;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using VelviNia.Foundation;

/// <summary>
/// The coin shop: the coin packs of the shop config, one shown at a time, bought through the store.
/// Parameters: [0] the coins the opener is short of (0 for none), [1] the CoinShopDataForAnalytics
/// of the opener. Closes with 1 when a pack was bought, 0 otherwise; a failed purchase is reported
/// in the view and the shop stays open.
/// </summary>
public class ShopView : UIView
{
    public UILabel titleLabel;
    public UILabel packLabel;
    public UILabel priceLabel;
    public UILabel messageLabel;
    public UILabel coinsLabel;

    readonly List<ShopItem> coinPacks = new List<ShopItem>();
    readonly Fiber purchaseFiber = new Fiber();

    int coinsNeeded;
    int selectedPack;
    int purchaseResult;
    bool blockInput;
    CoinShopDataForAnalytics coinShopDataForAnalytics;

    public ShopItem SelectedPack
    {
        get { return coinPacks.Count > 0 ? coinPacks[selectedPack] : null; }
    }

    protected override void ViewLoad(object[] parameters)
    {
        coinsNeeded = (parameters != null && parameters.Length > 0 && parameters[0] != null) ? Convert.ToInt32(parameters[0]) : 0;
        coinShopDataForAnalytics = (parameters != null && parameters.Length > 1) ? parameters[1] as CoinShopDataForAnalytics : null;
        if (coinShopDataForAnalytics == null)
        {
            coinShopDataForAnalytics = new CoinShopDataForAnalytics() { location = CoinShopLaunchLocation.Unknown, levelId = -1 };
        }

        coinPacks.Clear();
        coinPacks.AddRange(ManagerRepository.Get<ShopManager>().ShopItemsWithType(ShopItemType.CoinPack));

        // The first pack that covers what the opener is short of is shown first.
        selectedPack = 0;
        for (int i = 0; i < coinPacks.Count; i++)
        {
            if (coinPacks[i].GetAmount >= coinsNeeded)
            {
                selectedPack = i;
                break;
            }
        }

        purchaseResult = 0;
        titleLabel.text = coinsNeeded > 0 ? string.Format(L.Get("You need {0} more coins"), coinsNeeded) : L.Get("Shop");
        messageLabel.text = coinPacks.Count == 0 ? L.Get("The shop has nothing to sell right now.") : string.Empty;
        UpdatePack();
    }

    protected override void ViewWillDisappear()
    {
        purchaseFiber.Terminate();
    }

    void UpdatePack()
    {
        ShopItem pack = SelectedPack;
        packLabel.text = pack != null ? string.Format(L.Get("{0} coins"), pack.GetAmount) : string.Empty;
        priceLabel.text = pack != null ? pack.FormattedPricePreferIAP : string.Empty;
        coinsLabel.text = ManagerRepository.Get<UserSettingsManager>().GetCoins().ToString();
    }

    void NextPackClicked(UIEvent e)
    {
        if (!blockInput && coinPacks.Count > 0)
        {
            selectedPack = (selectedPack + 1) % coinPacks.Count;
            UpdatePack();
        }
    }

    void PreviousPackClicked(UIEvent e)
    {
        if (!blockInput && coinPacks.Count > 0)
        {
            selectedPack = (selectedPack + coinPacks.Count - 1) % coinPacks.Count;
            UpdatePack();
        }
    }

    void BuyClicked(UIEvent e)
    {
        if (!blockInput && SelectedPack != null)
        {
            purchaseFiber.Start(Buy(SelectedPack));
        }
    }

    IEnumerator Buy(ShopItem pack)
    {
        blockInput = true;
        messageLabel.text = L.Get("Purchasing...");

        var iapManager = ManagerRepository.Get<InAppPurchaseManager>();
        var product = iapManager.GetProductForIdentifier(pack.FullIAPIdentifier);
        bool success = false;

        if (product != null)
        {
            // The shop manager grants the coins when the store reports the purchase; it reads
            // where the shop was opened from until this fiber ends.
            yield return new Fiber.OnExit(() => {
                ManagerRepository.Get<ShopManager>().SetCurrentPurchaseCoinShopDataForAnalytics(null);
            });
            ManagerRepository.Get<ShopManager>().SetCurrentPurchaseCoinShopDataForAnalytics(coinShopDataForAnalytics);

            yield return iapManager.DoInAppPurchase(product,
                (resultPurchaseSessionId, resultTransactionId, resultStatus) => { success = (resultStatus == InAppPurchaseStatus.Succeeded); });
        }

        blockInput = false;
        UpdatePack();
        if (success)
        {
            purchaseResult = 1;
            Close(purchaseResult);
        }
        else
        {
            messageLabel.text = L.Get("The purchase was not completed.");
        }
    }

    void CloseClicked(UIEvent e)
    {
        if (!blockInput)
        {
            Close(purchaseResult);
        }
    }

    void Dismiss(UIEvent e)
    {
        CloseClicked(e);
    }
}
