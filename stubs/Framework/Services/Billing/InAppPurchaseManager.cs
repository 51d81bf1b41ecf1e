// Stand-in for the maker's billing manager (InAppPurchaseManager): the platform store of InAppPurchaseManagerBase, which answers every purchase unpaid.
public class InAppPurchaseManager : InAppPurchaseManagerBase
{
}
