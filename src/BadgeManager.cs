using System.Collections.Generic;

/// <summary>
/// Counts shown on buttons (badges), by name: a manager sets one when something waits for the
/// player, the screen that shows it clears it.
/// </summary>
public class BadgeManager
{
    public const string DAILY_QUESTLEVEL_READY_TO_PLAY = "DailyQuestLevelReadyToPlay";

    readonly Dictionary<string, int> badges = new Dictionary<string, int>();

    public void SetBadge(string badge, int count)
    {
        badges[badge] = count;
    }

    public void ClearBadge(string badge)
    {
        SetBadge(badge, 0);
    }

    public int GetBadge(string badge)
    {
        int count;
        return badges.TryGetValue(badge, out count) ? count : 0;
    }
}
