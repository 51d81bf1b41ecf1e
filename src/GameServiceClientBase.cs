/*
 * Abstract game-service client for scores, achievements and their UI, with a static factory;
 * TryShowLogin returns false unless a subclass overrides it.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;

public abstract class GameServiceClientBase : SingleInstance<GameServiceClientBase>
{
    public abstract void SubmitScore(string leaderboardId, int score);
    public abstract void SubmitAchievement(string achievementID, float progressPercentage);
    public abstract bool ContainsAchievement(string achievementID);
    public abstract bool IsLoggedIn();
    public abstract void ShowLeaderboards();
    public abstract void ShowAchievements();

    public virtual bool TryShowLogin()
    {
        return false;
    }

    /// <summary>
    /// Always builds a new GooglePlayGameServicesClient.
    /// </summary>
    public static GameServiceClientBase Create(bool enableLeaderboards, bool enableAchievements)
    {
        return new GooglePlayGameServicesClient();
    }
}
