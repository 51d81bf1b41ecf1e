/*
 * Game-service client whose submit and show calls do nothing; it reports every achievement as
 * present, is never logged in, and inherits TryShowLogin's false.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameServiceEditorClient : GameServiceClientBase
{
    public override void SubmitScore(string leaderboardId, int score)
    {

    }

    public override void SubmitAchievement(string achievementID, float progressPercentage)
    {

    }

    public override bool ContainsAchievement(string achievementID)
    {
        return true;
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
