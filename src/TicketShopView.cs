/*
 * On load, picks the first TournamentTicketPack shop item whose TicketType matches the rank. It
 * then fills in the title, icon, pack size and the number of tickets owned. Buy opens
 * PurchaseProgressView for that item on purchaseFiber and waits for that view to close. It then
 * refreshes the owned count and closes this view with 1 only if the purchase view returned the int
 * 1. Otherwise the shop stays open. Dismiss closes with 0.
 */
using System.Collections;
using System.Collections.Generic;
using Fibers;
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// Ticket shop for one tier (parameters[0] is the TournamentRank): shows the tier's ticket pack and
/// buys it with coins through PurchaseProgressView. Closes with 1 after a purchase, 0 otherwise.
/// </summary>
public class TicketShopView : UIView
{
	[SerializeField]
	private UILabel title;

	[SerializeField]
	private UILabel ticketsOwned;

	[SerializeField]
	private UILabel packAmount;

	[SerializeField]
	private UISprite ticketIcon;

	/// <summary>
	/// Bronze is used when no parameter is given.
	/// </summary>
	private TournamentRank rank = TournamentRank.Bronze;
	private ShopItem ticketPack;
	private readonly Fiber purchaseFiber = new Fiber();

	protected override void ViewLoad(object[] parameters)
	{
		if (parameters != null && parameters.Length > 0)
		{
			// Unboxing throws if parameter 0 is not a TournamentRank.
			rank = (TournamentRank)parameters[0];
		}

		ticketPack = null;
		foreach (ShopItem item in ManagerRepository.Get<ShopManager>().ShopItemsWithType(ShopItemType.TournamentTicketPack))
		{
			if (item.TicketType == rank)
			{
				ticketPack = item;
				break;
			}
		}

		TournamentManager tournamentManager = ManagerRepository.Get<TournamentManager>();
		title.text = string.Format(L.Get("{0} Tickets"), tournamentManager.GetRankAsString(rank));
		// The sprite name is "Ticket" followed by the enum name. For example,
		// TournamentRank.Bronze gives "TicketBronze".
		ticketIcon.SpriteName = "Ticket" + rank;
		// When no pack matches the rank, the amount stays empty and BuyClicked does nothing.
		packAmount.text = ticketPack != null ? ticketPack.GetAmount.ToString() : string.Empty;
		UpdateTicketsOwned();
	}

	protected override void ViewWillDisappear()
	{
		purchaseFiber.Terminate();
	}

	private void UpdateTicketsOwned()
	{
		ticketsOwned.text = ManagerRepository.Get<TournamentManager>().GetTickets(rank).ToString();
	}

	private void BuyClicked(UIEvent e)
	{
		// Taps are ignored while a purchase view from an earlier tap is still open.
		if (ticketPack == null || !purchaseFiber.IsTerminated)
		{
			return;
		}
		purchaseFiber.Start(Purchase());
	}

	private IEnumerator Purchase()
	{
		CoinShopDataForAnalytics analyticsData = new CoinShopDataForAnalytics
		{
			location = CoinShopLaunchLocation.MapView,
			levelId = -1,
			isGateLevel = false
		};
		UIViewManager.UIViewStateGeneric<PurchaseProgressView> vs = UIViewManager.Instance.ShowView<PurchaseProgressView>(ticketPack, analyticsData);
		yield return vs.WaitForClose();
		// The count is refreshed even after a cancelled purchase, so the label always shows the
		// manager's current value.
		UpdateTicketsOwned();
		object result = vs.ClosingResult;
		// Any other result, including null, keeps the shop open.
		if (result is int && (int)result == 1)
		{
			Close(1);
		}
	}

	private void DismissClicked(UIEvent e)
	{
		Close(0);
	}
}
