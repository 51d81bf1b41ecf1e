/// <summary>
/// What a shop item gives. Booster types map to a StartBoosterType in ShopManager; the rest are
/// handled by their own case there (lives, coins, tickets, VIP) or by the view that sells them.
/// </summary>
public enum ShopItemType
{
    Unknown,
    CoinPack,
    PowerPieces,
    PiecePainter,
    RadiusDestroyer,
    ColorDestroyer,
    ExtraMoves,
    RotatorBee,
    Continue,
    SpecialContinue,
    ResetBombs,
    SpecialResetBombs,
    ExtraLives,
    ExtraTournamentLives,
    UnlockLevels,
    TournamentTicketPack,
    Vip,
    AdFreePeriodEndPack,
    NoAdsSubscription
}
