// Stand-in for the maker's remote-notification manager (RemoteNotificationManager): items granted by push notifications; no notification ever arrives here.
using System;
using System.Collections.Generic;

public class RemoteNotificationManager
{
	/// <summary>
	/// What a notification can grant (the names are the celebration's reward names).
	/// </summary>
	public enum ReceivedItems
	{
		Coins,
		GateUnlocker
	}

	private readonly Dictionary<ReceivedItems, int> pendingItems = new Dictionary<ReceivedItems, int>();

	/// <summary>
	/// Raised when a notification with items arrives.
	/// </summary>
	public event Action OnNotificationReceivedWithReward;

	/// <summary>
	/// Items received and not yet handed out.
	/// </summary>
	public Dictionary<ReceivedItems, int> GetPendingItems()
	{
		return pendingItems;
	}

	public void ClearPendingItems()
	{
		pendingItems.Clear();
	}

	/// <summary>
	/// A notification with items arrived (only a test can send one): they wait for the map.
	/// </summary>
	public void ReceiveNotificationItems(ReceivedItems item, int amount)
	{
		int current;
		pendingItems.TryGetValue(item, out current);
		pendingItems[item] = current + amount;
		if (OnNotificationReceivedWithReward != null)
		{
			OnNotificationReceivedWithReward();
		}
	}
}
