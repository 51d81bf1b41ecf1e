using System;
using System.Collections;
using Fibers;

/// <summary>
/// The player's lives: one is used for each level played, and they come back one at a time, one
/// every LifeRegenerationTime seconds, up to LifeRegenerationMaxCount. While unlimited lives run,
/// no life is used and the count is kept full. The count itself lives in the user settings; the
/// unlimited-lives end is saved there too, as UTC seconds since 1970 (UnlimitedLivesSecondsSaved),
/// so the merge's larger value is the later end.
/// </summary>
public class LivesManager
{
    const string PREFS_LAST_LIFE_REGENERATION = "LivesManagerLastLifeRegeneration";

    static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    readonly UserSettingsManager userSettingsManager;
    readonly Synetro.ConfigurationManager configurationManager;

    /// <summary>
    /// The moment the life being refilled started to count, as UTC seconds since 1970.
    /// </summary>
    long lastRegeneration;

    public LivesManager(UserSettingsManager userSettingsManager, Synetro.ConfigurationManager configurationManager)
    {
        this.userSettingsManager = userSettingsManager;
        this.configurationManager = configurationManager;

        string saved = SynetroPlayerPrefs.GetSecuredString(PREFS_LAST_LIFE_REGENERATION, string.Empty);
        if (!long.TryParse(saved, out lastRegeneration))
        {
            // No saved time: the count starts now.
            SetLastRegeneration(Now);
        }

        UpdateLives();
        // Polls once a second so the count grows while the game runs, not only when read.
        FiberCtrl.Pool.Run(UpdateCr(), false);
    }

    LivesConfig Config
    {
        get { return configurationManager.GetConfig<LivesConfig>(); }
    }

    static long Now
    {
        get { return (long)(DateTime.UtcNow - Epoch).TotalSeconds; }
    }

    void SetLastRegeneration(long time)
    {
        lastRegeneration = time;
        SynetroPlayerPrefs.SetSecuredString(PREFS_LAST_LIFE_REGENERATION, time.ToString());
    }

    IEnumerator UpdateCr()
    {
        while (true)
        {
            UpdateLives();
            yield return FiberHelper.Wait(1f, FiberHelper.WaitFlag.None);
        }
    }

    /// <summary>
    /// Gives back every life whose time has passed. With the count at the maximum (or above it
    /// after a gift) the clock is held at now, so the next used life takes a full period.
    /// </summary>
    public void UpdateLives()
    {
        int max = Config.LifeRegenerationMaxCount;
        long now = Now;

        if (HasInfiniteLives())
        {
            if (userSettingsManager.Lives < max)
            {
                userSettingsManager.Lives = max;
            }
            SetLastRegeneration(now);
            return;
        }

        if (userSettingsManager.Lives >= max)
        {
            if (lastRegeneration != now)
            {
                SetLastRegeneration(now);
            }
            return;
        }

        int period = Math.Max(1, Config.LifeRegenerationTime);
        long elapsed = now - lastRegeneration;
        if (elapsed < period)
        {
            return;
        }

        int regenerated = (int)Math.Min(elapsed / period, max - userSettingsManager.Lives);
        userSettingsManager.Lives += regenerated;
        if (userSettingsManager.Lives >= max)
        {
            SetLastRegeneration(now);
        }
        else
        {
            SetLastRegeneration(lastRegeneration + regenerated * period);
        }
    }

    /// <summary>
    /// Takes one life for a level played. Nothing is taken while unlimited lives run, and the
    /// count never goes below zero. Leaving a full count starts the refill clock.
    /// </summary>
    public void UseLife()
    {
        UpdateLives();
        if (HasInfiniteLives())
        {
            return;
        }

        if (userSettingsManager.Lives >= Config.LifeRegenerationMaxCount)
        {
            SetLastRegeneration(Now);
        }

        userSettingsManager.Lives = Math.Max(0, userSettingsManager.Lives - 1);
    }

    public bool HasInfiniteLives()
    {
        return GetTimeLeftForInfiniteLives() > 0;
    }

    /// <summary>
    /// Seconds of unlimited lives left, 0 when none run.
    /// </summary>
    public int GetTimeLeftForInfiniteLives()
    {
        return (int)Math.Max(0L, userSettingsManager.UnlimitedLivesSecondsSaved - Now);
    }

    /// <summary>
    /// Adds this many seconds of unlimited lives, after any that still run. A negative amount means
    /// the configured duration (the coin-pack bonus). The lives are filled at once.
    /// </summary>
    public void SetInfiniteLives(int seconds)
    {
        if (seconds < 0)
        {
            seconds = Config.InfiniteLivesDurationInSeconds;
        }

        long start = Math.Max(Now, userSettingsManager.UnlimitedLivesSecondsSaved);
        userSettingsManager.UnlimitedLivesSecondsSaved = (int)Math.Min(int.MaxValue, start + seconds);
        UpdateLives();
    }

    /// <summary>
    /// Seconds until the next life comes back; 0 when the count is full or lives are unlimited.
    /// </summary>
    public int GetSecondsUntilNextLife()
    {
        UpdateLives();
        if (HasInfiniteLives() || userSettingsManager.Lives >= Config.LifeRegenerationMaxCount)
        {
            return 0;
        }

        return (int)Math.Max(0L, lastRegeneration + Math.Max(1, Config.LifeRegenerationTime) - Now);
    }

    /// <summary>
    /// "mm:ss" until the next life (hours first when unlimited lives run longer than one), or an
    /// empty string when nothing is counting down.
    /// </summary>
    public string GetTimeLeftString()
    {
        int seconds = HasInfiniteLives() ? GetTimeLeftForInfiniteLives() : GetSecondsUntilNextLife();
        if (seconds <= 0)
        {
            return string.Empty;
        }

        TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
        if (timeSpan.TotalHours >= 1)
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
        }
        return string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
    }
}
