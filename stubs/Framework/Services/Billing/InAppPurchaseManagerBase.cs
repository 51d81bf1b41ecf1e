// Stand-in for the maker's billing library (InAppPurchaseManagerBase): the store lists the configuration's shop products and answers every purchase unpaid; only a test's own MarkNextPurchasePaid() lets one purchase go through.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InAppPurchaseManagerBase
{
	/// <summary>
	/// What the store reports for a completed purchase.
	/// </summary>
	public class PurchaseSuccessfulEventData
	{
		public string ProductId { get; set; }

		public string PurchaseSessionId { get; set; }

		public string TransactionId { get; set; }
	}

	private readonly List<InAppSubscription> subscriptions = new List<InAppSubscription>();
	private bool nextPurchasePaid;

	public event Action<PurchaseSuccessfulEventData> PurchaseSuccessfulEvent;

	public event Action<List<InAppSubscription>> SubscriptionsListUpdatedEvent;

	/// <summary>
	/// Stand-in switch for tests only: the next purchase is paid (once). Nothing else ever pays.
	/// </summary>
	public void MarkNextPurchasePaid()
	{
		nextPurchasePaid = true;
	}

	/// <summary>
	/// The store lists the products that the configuration's shop names (its ShopItemsConfig items
	/// with that IAPIdentifier): price FormattedPrice, type ProductType ("Consumable" when not given),
	/// amount PeriodDays (the days of a subscription), else the item's Amount. Any other identifier is
	/// a consumable without a store price (callers then show their configured price). Null for an
	/// empty identifier.
	/// </summary>
	public InAppProduct GetProductForIdentifier(string identifier)
	{
		if (string.IsNullOrEmpty(identifier))
		{
			return null;
		}
		Synetro.ConfigurationManagerBase configuration = Synetro.ConfigurationManagerBase.Current;
		Hashtable shop = configuration != null ? configuration.GetSection("ShopItemsConfig") as Hashtable : null;
		foreach (object entry in (shop != null ? shop["ShopItems"] as ArrayList : null) ?? new ArrayList())
		{
			Hashtable item = entry as Hashtable;
			if (item != null && identifier.Equals(item["IAPIdentifier"]))
			{
				return new InAppProduct(identifier, (item["ProductType"] as string) ?? "Consumable", (item["FormattedPrice"] as string) ?? string.Empty,
					Convert.ToInt32(item["PeriodDays"] ?? item["Amount"] ?? 0));
			}
		}
		return new InAppProduct(identifier, "Consumable", string.Empty, 0);
	}

	public bool IsSubscriptionActive(string productId)
	{
		return subscriptions.Exists(s => s.ProductId == productId);
	}

	/// <summary>
	/// Runs the store's purchase: one frame later the callback gets (purchase session id,
	/// transaction id, status). Unpaid, the status is Failed and nothing is granted. Paid (only after
	/// MarkNextPurchasePaid), PurchaseSuccessfulEvent goes out first, then the callback with Succeeded;
	/// a subscription also joins the running subscriptions.
	/// </summary>
	public IEnumerator DoInAppPurchase(InAppProduct product, Action<string, string, InAppPurchaseStatus> callback)
	{
		string purchaseSessionId = Guid.NewGuid().ToString("N");
		yield return null;
		if (product == null || !nextPurchasePaid)
		{
			Debug.Log("Billing stand-in: purchase of " + (product != null ? product.Identifier : "nothing") + " not paid");
			if (callback != null)
			{
				callback(purchaseSessionId, string.Empty, InAppPurchaseStatus.Failed);
			}
			yield break;
		}
		nextPurchasePaid = false;
		string transactionId = Guid.NewGuid().ToString("N");
		Debug.Log("Billing stand-in: purchase of " + product.Identifier + " paid (test)");
		if (product.ProductType == InAppProduct.SubscriptionType && !IsSubscriptionActive(product.Identifier))
		{
			subscriptions.Add(new InAppSubscription(product.Identifier));
		}
		if (PurchaseSuccessfulEvent != null)
		{
			PurchaseSuccessfulEvent(new PurchaseSuccessfulEventData { ProductId = product.Identifier, PurchaseSessionId = purchaseSessionId, TransactionId = transactionId });
		}
		if (product.ProductType == InAppProduct.SubscriptionType && SubscriptionsListUpdatedEvent != null)
		{
			SubscriptionsListUpdatedEvent(new List<InAppSubscription>(subscriptions));
		}
		if (callback != null)
		{
			callback(purchaseSessionId, transactionId, InAppPurchaseStatus.Succeeded);
		}
	}
}
