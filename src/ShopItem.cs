using VelviNia.Foundation;

/// <summary>
/// One item of the shop, as the ShopItems list of the server config describes it. Items bought
/// with money name their store product (FullIAPIdentifier); items bought with coins have a
/// CurrencyPrice.
/// </summary>
public class ShopItem
{
    public ShopItem()
    {
        Title = string.Empty;
        IAPIdentifier = string.Empty;
        FormattedPrice = string.Empty;
        BoosterType = StartBoosterType.None;
        TicketType = TournamentRank.None;
    }

    [JsonSerializable("Type", null)]
    public ShopItemType Type { get; set; }

    [JsonSerializable("Title", null)]
    public string Title { get; set; }

    /// <summary>
    /// The amount the item is sold as (coins in a pack, boosters, tickets).
    /// </summary>
    [JsonSerializable("Amount", null)]
    public int Amount { get; set; }

    /// <summary>
    /// Extra units given on top of Amount, for example a bonus on a coin pack.
    /// </summary>
    [JsonSerializable("BonusAmount", null)]
    public int BonusAmount { get; set; }

    /// <summary>
    /// Price in coins for items bought with coins; 0 for items bought with money.
    /// </summary>
    [JsonSerializable("CurrencyPrice", null)]
    public int CurrencyPrice { get; set; }

    [JsonSerializable("IAPIdentifier", null)]
    public string IAPIdentifier { get; set; }

    /// <summary>
    /// The price shown when the store has no product for this item.
    /// </summary>
    [JsonSerializable("FormattedPrice", null)]
    public string FormattedPrice { get; set; }

    [JsonSerializable("BoosterType", null)]
    public StartBoosterType BoosterType { get; set; }

    [JsonSerializable("TicketType", null)]
    public TournamentRank TicketType { get; set; }

    /// <summary>
    /// What the item gives: its amount plus any bonus.
    /// </summary>
    public int GetAmount
    {
        get { return Amount + BonusAmount; }
    }

    public string FullIAPIdentifier
    {
        get { return IAPIdentifier; }
    }

    /// <summary>
    /// The store's price for the product when the store knows it, else the configured one.
    /// </summary>
    public string FormattedPricePreferIAP
    {
        get
        {
            var inAppPurchaseManager = ManagerRepository.Get<InAppPurchaseManager>();
            var product = (inAppPurchaseManager != null && !string.IsNullOrEmpty(FullIAPIdentifier)) ? inAppPurchaseManager.GetProductForIdentifier(FullIAPIdentifier) : null;
            if (product != null && !string.IsNullOrEmpty(product.FormattedPrice))
            {
                return product.FormattedPrice;
            }
            return FormattedPrice;
        }
    }
}
