/*
 * Defines JSON-bound settings for a VIP program and a what's-new feature, a VIP daily bonus
 * record, a popup that reminds players about VIP at certain main-map levels, and a cooldown timer
 * for earning a life by watching a video. The reminder turns an unlocked level index into its
 * human level number through the main level database and, on a match, hands a coroutine to the map
 * popup flow. The video manager keeps the last video time in memory and in secured player prefs,
 * reloading it in its constructor, while a pooled coroutine refreshes a cached active flag every
 * half second.
 */
using System;
using Modules.General.Monetization;
using Synetro;
using VelviNia.GuiUtilities.HoverText;
using VelviNia.PuzzleGame.BoosterGem;
using VelviNia.PuzzleGame.Gui.Timers;
using VelviNia.PuzzleGame.MainLevels;
using VelviNia.PuzzleGame.MapPickLevel;
using VelviNia.PuzzleGame.MapPickLevel.MainMap;
using VelviNia.PuzzleGame.MapPopups;
using VelviNia.PuzzleGame.StartBooster;
using VelviNia.PuzzleGame;

using System.Collections;
using System.Collections.Generic;

[ConfigProvider("VipProgramConfig")]
public class VipProgramConfig
{
    [JsonSerializable("LevelRequiredForVip", null)]
    public int LevelRequiredForVip { get; set; }

    [JsonSerializable("DayBonus", null)]
    public int DayBonus { get; set; }

    [JsonSerializable("StartBonus", null)]
    public int StartBonus { get; set; }
}
public class VipDayBonus
{
    public StartBoosterType Booster;

    public int Coins;

    public TournamentRank TournamentTicket;

    /// <summary>
    /// Starts with no booster, no coins and no tournament ticket, so a bonus that is never filled
    /// grants nothing.
    /// </summary>
    public VipDayBonus()
    {
        this.Booster = StartBoosterType.None;
        this.Coins = 0;
        this.TournamentTicket = TournamentRank.None;
    }
}
public class VipReminderPopup : MapPopupManager.IMapPopup
{
    private LevelDatabaseCollection levelDatabaseCollection;

    public VipReminderPopup(LevelDatabaseCollection levelDatabaseCollection)
    {
        this.levelDatabaseCollection = levelDatabaseCollection;
    }

    private bool ShouldEnqueuePopup(int levelUnlocked)
    {
        // The unlocked index is wrapped in a proxy for the "Main" map so the check uses the
        // player-facing level number.
        var levelProxy = new LevelProxy(levelDatabaseCollection.GetLevelDatabase<MainLevelDatabase>((MapIdentifier)"Main"), new int[]
        {
            levelUnlocked
        });
        // True at 70 and every 50 levels after it: 120 gives (120-70)%50 = 0 and shows, while 100
        // gives 30 and does not.
        return levelProxy.HumanNumber == 70 || (levelProxy.HumanNumber >= 70 && (levelProxy.HumanNumber - 70) % 50 == 0);
    }

    private IEnumerator ShowPopup()
    {
        yield return UIViewManager.Instance.ShowView<VipProgramNotSubscriberView>(new object[0]).WaitForClose();
    }

    public void TryShowPopup(int unlockedLevelIndex, MapPopupManager.PopupFlow popupFlow)
    {
        if (ShouldEnqueuePopup(unlockedLevelIndex))
        {
            popupFlow.AddPopup(ShowPopup());
        }
    }
}
public class WatchVideoEarnLifeManager
{
    private readonly AdManager adManager;

    private bool timerIsActive;

    private DateTime lastVideoShown;

    private DateTime PersistedLastVideoShown
    {
        get
        {
            // An empty stored string means no video has been recorded yet.
            string storedTime = SynetroPlayerPrefs.GetSecuredString("WatchVideoEarnLifeLastVideoShown", string.Empty);
            if (storedTime.Length > 0)
            {
                return DateTime.ParseExact(storedTime, "yyyy-MM-dd HH:mm:ss", null);
            }
            // With MinValue the elapsed time is enormous, so IsTimerActive reports false until a
            // video is shown.
            return DateTime.MinValue;
        }
        set
        {
            // This format keeps only whole seconds, so a reloaded time loses its fraction.
            SynetroPlayerPrefs.SetSecuredString("WatchVideoEarnLifeLastVideoShown", value.ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }

    public WatchVideoEarnLifeManager(AdManager adManager)
    {
        this.adManager = adManager;
        lastVideoShown = PersistedLastVideoShown;
        timerIsActive = IsTimerActive();
        FiberCtrl.Pool.Run(UpdateCr(), false);
    }

    private IEnumerator UpdateCr()
    {
        while (true)
        {
            var value = IsTimerActive();
            if (timerIsActive != value)
            {
                timerIsActive = value;
            }
            // Because of this half-second poll, GetTimeLeftString can read a flag that is up to
            // about 0.5 s stale.
            yield return FiberHelper.Wait(0.5f, FiberHelper.WaitFlag.None);
        }
    }

    public bool IsTimerActive()
    {
        var watchVideoGetLifeRegenerationSeconds = adManager.ActiveConfiguration.WatchVideoGetLifeRegenerationSeconds;
        var elapsedSeconds = (DateTime.UtcNow - lastVideoShown).TotalSeconds;
        return elapsedSeconds <= watchVideoGetLifeRegenerationSeconds;
    }

    /// <summary>
    /// Both the in-memory time and the persisted copy are updated, so the cooldown survives a
    /// restart.
    /// </summary>
    public void VideoWasShown()
    {
        lastVideoShown = DateTime.UtcNow;
        PersistedLastVideoShown = lastVideoShown;
    }

    public string GetTimeLeftString()
    {
        if (!timerIsActive)
        {
            return string.Empty;
        }
        var watchVideoGetLifeRegenerationSeconds = adManager.ActiveConfiguration.WatchVideoGetLifeRegenerationSeconds;
        var elapsedSeconds = (DateTime.UtcNow - lastVideoShown).TotalSeconds;
        var secondsLeft = watchVideoGetLifeRegenerationSeconds - elapsedSeconds;
        var timeSpan = TimeSpan.FromSeconds(secondsLeft);
        // Only the minutes and seconds fields are printed: with a 300 s setting and 75 s elapsed,
        // 225 s remain and the result is "03:45".
        return string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
    }
}
[ConfigProvider("WhatsNewConfig")]
public class WhatsNewConfig
{
    [JsonSerializable("LevelNrRequired", null)]
    public int LevelNrRequired { get; set; }

    [JsonSerializable("IsAvailable", null)]
    public bool IsAvailable { get; set; }
}
