// Stand-in for the maker's billing library (InAppPurchaseManagerBase): the store answers every purchase unpaid; only a test's own MarkNextPurchasePaid() lets one purchase go through.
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

	private readonly Dictionary<string, InAppProduct> products = new Dictionary<string, InAppProduct>();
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
	/// Stand-in for the store's catalogue, for tests: lists a product with its type and price.
	/// </summary>
	public void RegisterProduct(InAppProduct product)
	{
		products[product.Identifier] = product;
	}

	/// <summary>
	/// The store lists every identifier asked for; one not registered is a consumable without a
	/// store price (callers then show their configured price). Null for an empty identifier.
	/// </summary>
	public InAppProduct GetProductForIdentifier(string identifier)
	{
		if (string.IsNullOrEmpty(identifier))
		{
			return null;
		}
		InAppProduct product;
		if (!products.TryGetValue(identifier, out product))
		{
			product = new InAppProduct(identifier, "Consumable", string.Empty, 0);
			products[identifier] = product;
		}
		return product;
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
