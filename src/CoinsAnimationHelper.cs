using UnityEngine;

/// <summary>
/// Pauses or resumes the coin counters on screen, so a reward animation can show the old balance
/// until its coins have landed.
/// </summary>
public static class CoinsAnimationHelper
{
    public static void PauseCoinsUpdate(bool pause)
    {
        foreach (CoinsButton coinsButton in Object.FindObjectsOfType<CoinsButton>())
        {
            coinsButton.SetPauseRefreshingCoins(pause);
        }
    }
}
