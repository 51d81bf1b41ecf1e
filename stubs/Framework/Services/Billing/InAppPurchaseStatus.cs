// Stand-in for the maker's billing library: how a purchase ended.
public enum InAppPurchaseStatus
{
	Succeeded,
	Failed,
	Cancelled
}
