using System;
using System.Globalization;

/// <summary>
/// Keeps the last time the player was seen in the game (UTC), written at most once a minute when
/// a screen asks (PerformSaveIfNeeded).
/// </summary>
public class TimeStampManager
{
    const string PREFS_LAST_SEEN = "TimeStampManagerLastSeen";
    const double SAVE_INTERVAL_SECONDS = 60;

    static TimeStampManager instance;

    public static TimeStampManager Instance
    {
        get { return instance ?? (instance = new TimeStampManager()); }
    }

    DateTime lastSave = DateTime.MinValue;

    public void PerformSaveIfNeeded()
    {
        DateTime now = DateTime.UtcNow;
        if ((now - lastSave).TotalSeconds < SAVE_INTERVAL_SECONDS)
        {
            return;
        }

        lastSave = now;
        SynetroPlayerPrefs.SetSecuredString(PREFS_LAST_SEEN, now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
    }
}
