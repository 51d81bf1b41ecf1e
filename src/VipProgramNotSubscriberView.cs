using System.Collections;
using Fibers;
using VelviNia.Foundation;
using VelviNia.PuzzleGames.UserInterface;

/// <summary>
/// The VIP program offer for a player who is not a member: its price, more info (VIPInfoView)
/// and a purchase through the store. A completed purchase makes the player VIP through the shop
/// manager; the view closes with 1 then, else 0.
/// </summary>
public class VipProgramNotSubscriberView : UIView
{
    public UILabel priceLabel;
    public UILabel messageLabel;

    private readonly Fiber purchaseFiber = new Fiber();
    private ShopItem vipItem;

    protected override void ViewLoad(object[] parameters)
    {
        vipItem = ManagerRepository.Get<ShopManager>().GetShopItem(ShopItemType.Vip);
        priceLabel.text = vipItem != null ? vipItem.FormattedPricePreferIAP : string.Empty;
        messageLabel.text = string.Empty;
    }

    protected override void ViewWillDisappear()
    {
        purchaseFiber.Terminate();
    }

    void MoreInfoClicked(UIEvent e)
    {
        if (purchaseFiber.IsTerminated)
        {
            purchaseFiber.Start(ShowInfo());
        }
    }

    IEnumerator ShowInfo()
    {
        var vs = UIViewManager.Instance.ShowView<VIPInfoView>();
        yield return vs.WaitForClose();
        // VIPInfoView only says Yes for Buy; the purchase is made here.
        if (Equals(vs.ClosingResult, ViewResult.Yes))
        {
            yield return Buy();
        }
    }

    void ButtonBuyClicked(UIEvent e)
    {
        if (purchaseFiber.IsTerminated)
        {
            purchaseFiber.Start(Buy());
        }
    }

    IEnumerator Buy()
    {
        if (vipItem == null)
        {
            yield break;
        }

        var iapManager = ManagerRepository.Get<InAppPurchaseManager>();
        var product = iapManager.GetProductForIdentifier(vipItem.FullIAPIdentifier);
        bool success = false;
        if (product != null)
        {
            yield return iapManager.DoInAppPurchase(product,
                (resultPurchaseSessionId, resultTransactionId, resultStatus) => { success = (resultStatus == InAppPurchaseStatus.Succeeded); });
        }

        if (success)
        {
            Close(1);
        }
        else
        {
            messageLabel.text = L.Get("The purchase was not completed.");
        }
    }

    void Dismiss(UIEvent e)
    {
        if (purchaseFiber.IsTerminated)
        {
            Close(0);
        }
    }
}
