/// <summary>
/// Why the celebration screen opens; CelebrationManager picks its title and description from it.
/// </summary>
public enum RewardType
{
    BoosterUnlock,
    QuestReward,
    UNUSED_Song,
    LikeUsBooster,
    GateUnlock,
    PresentOpened,
    Pack,
    DailyQuestsUnlocked,
    VipProgramUnlocked,
    TournamentUnlocked,
    TournamentEnded,
    FirstTimeFacebookLogin,
    NotificationItemsGiven,
    ChallengeChestOpened,
    UserSupportAttachments
}
