using System;
using System.Collections.Generic;

/// <summary>
/// Gives back what a crash took. Boosters used in a level are saved as they are used and cleared
/// when the level ends; if the game stops in between, the next start finds them saved, returns
/// them, and the map tells the player (crashedInLastSession).
/// </summary>
public class UserCareManager
{
    const string PREFS_USED_BOOSTERS = "UserCareManagerUsedBoosters";

    readonly BoostManager boostManager;
    readonly List<StartBoosterType> usedBoosters = new List<StartBoosterType>();

    public bool crashedInLastSession;

    public UserCareManager(BoostManager boostManager)
    {
        this.boostManager = boostManager;
        RefundItemsFromLastSession();
    }

    void RefundItemsFromLastSession()
    {
        string saved = SynetroPlayerPrefs.GetSecuredString(PREFS_USED_BOOSTERS, string.Empty);
        if (string.IsNullOrEmpty(saved))
        {
            return;
        }

        foreach (string name in saved.Split(','))
        {
            StartBoosterType boosterType;
            if (Enum.TryParse(name, out boosterType) && boosterType != StartBoosterType.None)
            {
                boostManager.AddBooster(boosterType, 1);
            }
        }

        crashedInLastSession = true;
        ClearSavedItems();
    }

    /// <summary>
    /// Records a booster taken from the inventory during a level.
    /// </summary>
    public void SaveUsedBoosters(StartBoosterType boosterType)
    {
        usedBoosters.Add(boosterType);
        Save();
    }

    /// <summary>
    /// The level ended normally: nothing is owed.
    /// </summary>
    public void ClearSavedItems()
    {
        usedBoosters.Clear();
        Save();
    }

    public void ResetCrashCheck()
    {
        crashedInLastSession = false;
    }

    void Save()
    {
        SynetroPlayerPrefs.SetSecuredString(PREFS_USED_BOOSTERS, string.Join(",", usedBoosters));
    }
}
