/// <summary>
/// The Google Play games client. Google Play sign-in is not available here, so the player is never
/// signed in: scores and achievements are not sent, and the leaderboard and achievement screens do
/// not open.
/// </summary>
public class GooglePlayGameServicesClient : GameServiceClientBase
{
    /// <summary>
    /// Not signed in, so the score is not sent.
    /// </summary>
    public override void SubmitScore(string leaderboardId, int score)
    {
    }

    public override void SubmitAchievement(string achievementID, float progressPercentage)
    {
    }

    /// <summary>
    /// Not signed in, so no achievement was ever unlocked.
    /// </summary>
    public override bool ContainsAchievement(string achievementID)
    {
        return false;
    }

    public override bool IsLoggedIn()
    {
        return false;
    }

    public override void ShowLeaderboards()
    {
    }

    public override void ShowAchievements()
    {
    }
}
