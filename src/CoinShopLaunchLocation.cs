/// <summary>
/// Where the coin shop (or a purchase) was opened from, as analytics reports it.
/// </summary>
public enum CoinShopLaunchLocation
{
    Unknown,
    MapView,
    PreGame,
    InGame,
    DailyQuestView,
    NoAdsPack,
    UnlimitedLivesView
}
