using System;

/// <summary>
/// The older timed special offer: an offer shop item sold for a limited time beside the item it
/// discounts. It gives the two prices and the time left. Nothing in this version creates one.
/// </summary>
public class SpecialOfferManagerDeprecated
{
    readonly ShopItem offerItem;
    readonly ShopItem regularItem;
    readonly DateTime offerEndUtc;

    /// <summary>
    /// The offer's price, or with isOldPrice the regular item's; empty when there is no item.
    /// </summary>
    public string GetOfferFormatedPrice(bool isOldPrice)
    {
        ShopItem item = isOldPrice ? regularItem : offerItem;
        return item != null ? item.FormattedPricePreferIAP : string.Empty;
    }

    /// <summary>
    /// "hh:mm:ss" until the offer ends, "00:00:00" once it has.
    /// </summary>
    public string GetRemainingTimeOnSpecialOffer()
    {
        TimeSpan left = offerEndUtc - DateTime.UtcNow;
        if (left.TotalSeconds <= 0)
        {
            return "00:00:00";
        }
        return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)left.TotalHours, left.Minutes, left.Seconds);
    }
}
