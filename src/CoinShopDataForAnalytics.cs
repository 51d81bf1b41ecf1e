/// <summary>
/// What analytics records with a coin purchase or spend: where the shop was opened, for which
/// level (-1 for none), and the store's ids once a purchase completes.
/// </summary>
public class CoinShopDataForAnalytics
{
    public CoinShopLaunchLocation location;

    public int levelId;

    public bool isGateLevel;

    public string purchaseSessionId;

    public string transactionId;
}
