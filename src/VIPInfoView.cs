/*
 * Shows the VIP shop item's formatted price; buying closes with Yes and dismissing closes with No.
 */
using VelviNia.Foundation;
using VelviNia.PuzzleGames.UserInterface;
using UnityEngine;

public class VIPInfoView : UIView
{
    public UILabel price;

    protected override void ViewLoad(object[] parameters)
    {
        price.text = ManagerRepository.Get<ShopManager>().GetShopItem(ShopItemType.Vip).FormattedPricePreferIAP;
    }

    private void Dismiss(UIEvent e)
    {
        Close(ViewResult.No);
    }

    private void ButtonBuyClicked(UIEvent e)
    {
        Close(ViewResult.Yes);
    }
}
