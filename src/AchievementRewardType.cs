/// <summary>
/// What claiming an achievement gives (AchievementsConfig): coins or a tournament ticket.
/// </summary>
public enum AchievementRewardType
{
    Coin,
    TicketBronze,
    TicketSilver,
    TicketGold
}
