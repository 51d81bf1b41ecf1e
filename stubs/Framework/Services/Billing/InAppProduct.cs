// Stand-in for the maker's billing library: a product as the store lists it.
public class InAppProduct
{
	public const string SubscriptionType = "Auto-Renewable Subscription";

	public InAppProduct(string identifier, string productType, string formattedPrice, int amount)
	{
		Identifier = identifier;
		ProductType = productType;
		FormattedPrice = formattedPrice;
		Amount = amount;
	}

	public string Identifier { get; private set; }

	/// <summary>
	/// "Consumable", "Non-Consumable" or "Auto-Renewable Subscription".
	/// </summary>
	public string ProductType { get; private set; }

	/// <summary>
	/// The store's price text; empty when the store gave none.
	/// </summary>
	public string FormattedPrice { get; private set; }

	/// <summary>
	/// What one purchase gives in the store's terms (days for a subscription).
	/// </summary>
	public int Amount { get; private set; }
}
