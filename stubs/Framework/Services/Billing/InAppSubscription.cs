// Stand-in for the maker's billing library: a running subscription the store reports.
public class InAppSubscription
{
	public InAppSubscription(string productId)
	{
		ProductId = productId;
	}

	public string ProductId { get; private set; }
}
