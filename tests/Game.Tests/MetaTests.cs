/*
 * Drives the game through a GameRun, which taps, drags and waits by command strings and returns
 * screen text, to check the meta features end to end, then checks the lives rules directly on the
 * managers. Most tests first set up progress with Complete or by writing settings, then call
 * Restart so the game starts again from what was saved. Before tapping a dot they close the popups
 * the map opens with. Dot names count from zero while their labels count levels from one, so Dot3
 * is Level 4.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;
using Xunit;

/// <summary>
/// The meta features (first play, map, level start, lives, saves, coins and shop, analytics, configuration) driven
/// from the player, then the rules they rest on.
/// </summary>
public class MetaTests
{
    [Fact]
    public void NewPlayerGoesStraightIntoLevelOneAndAfterTheWinTheMapWalksTheFirstDots()
    {
        // Records each dot that FirstPlayAnimation reports, to check the walk after the first win;
        // the handler sits on a static event, so it is removed in finally even when an assertion
        // fails.
        var dotsWalked = new List<int>();
        Action<int, Transform> onDot = (dot, t) => dotsWalked.Add(dot);
        FirstPlayAnimation.OnLevelDotReached += onDot;
        try
        {
            using (var run = new GameRun())
            {
                // For a new player, StartGame leads straight into the game on level 0 with the
                // first-time experience running and no level start view in between.
                run.Do("tap StartGame", "wait 30");
                Assert.NotNull(UIViewManager.Instance.FindView<GameView>());
                Assert.Null(UIViewManager.Instance.FindView<LevelStartView>());
                Assert.Equal(0, run.Get<LevelSession>().LevelId);
                Assert.True(run.Get<FirstTimeUserExperienceManager>().IsRunning);

                // Up to five chains of eight pieces, stopping as soon as the session leaves
                // Playing, are expected to finish the first level.
                for (int i = 0; i < 5 && run.Get<LevelSession>().State == LevelSession.SessionState.Playing; i++)
                    run.Do("drag " + GameRun.Chain(8), "wait 5");
                run.Do("wait 60");
                // The configuration's subscription test offers the no-ads trial on the map after level 1.
                Assert.IsType<NoAdsTrialView>(run.Top);
                run.Do("tap Dismiss", "wait 2");
                Assert.IsType<MapViewButtons>(run.Top);
                // Winning level 0 unlocks level index 1, and the walk reported reaching dot 1.
                Assert.Equal(1, MainProgressionManager.Instance.GetFarthestUnlockedLevelIndex());
                Assert.Contains(1, dotsWalked);
                Assert.False(run.Get<FirstTimeUserExperienceManager>().IsRunning);
                // The interstitials the game asked for: the session's start (the map's popup takes the transition's place).
                Assert.Equal(1, run.Get<AdManager>().PersistedTotalInterstitialsShown);
            }
        }
        finally
        {
            FirstPlayAnimation.OnLevelDotReached -= onDot;
        }
    }

    [Fact]
    public void MapShowsTheLevelsWithTheirStarsAndAnOpenDotLeadsToTheLevelStart()
    {
        using (var run = new GameRun())
        {
            // Levels 0 to 2 are won with two stars each, so Dot2 shows Level 3 with two of three
            // stars, Dot3 shows the next open level with none, and Dot4 is still locked.
            Complete(run, 3, 2);
            run.Restart();
            string map = run.Do("tap StartGame", "wait 5", "screen");
            Assert.Contains("Dot2: Level 3 **-", map);
            Assert.Contains("Dot3: Level 4 ---", map);
            Assert.Contains("Dot4: Level 5 locked", map);

            // The map opens under a popup: a dot it covers takes no tap.
            Assert.StartsWith("the top view has no Dot3", run.Do("tap Dot3"));
            Assert.IsType<MasteryChallengeStartView>(run.Top);
            run.ClosePopups();
            // A locked dot opens nothing, so the map stays on top.
            run.Do("tap Dot4");
            Assert.IsType<MapViewButtons>(run.Top);
            string start = run.Do("tap Dot3", "screen");
            Assert.IsType<LevelStartView>(run.Top);
            Assert.Contains("Level 4", start);
        }
    }

    [Fact]
    public void TheBuildersGateAndAfterLevelTwoTheStarsFlyToItsDotAndTheFirstDoodadsDropAndATappedOneTellsItsLevel()
    {
        using (var run = new GameRun())
        {
            Complete(run, 1, 3);
            run.Restart();
            run.Do("tap StartGame", "wait 5");
            run.ClosePopups();
            MapStreamer streamer = UIViewManager.Instance.FindView<MapView>().mapStreamer;
            // Dot 7 is a copy of the ordinary dot prefab and dot 8 a copy of the gate prefab.
            Assert.Equal(new[] { "MapDot(Clone)", "MapGate(Clone)" }, new[] { streamer.GetDot(7).name, streamer.GetDot(8).name });

            // Plays level 2 (Dot1): starts it, makes one drag and dismisses what follows, then
            // drags chains of six, at most ten times, until the session leaves Playing.
            run.Do("tap Dot1", "tap StartClicked", "wait 15", "drag 4,3 4,4 4,5", "tap Dismissed");
            for (int i = 0; i < 10 && run.Get<LevelSession>().State == LevelSession.SessionState.Playing; i++)
                run.Do("drag " + GameRun.Chain(6));
            run.Do("wait 40", "tap BackClicked", "wait 20");
            // A doodad counts as dropped when its questionMarkSlab child is active, and the names
            // are compared in child order.
            var dropped = UIViewManager.Instance.FindView<MapView>().GetComponentsInChildren<MapPowerUpDoodad>()
                .Where(d => d.transform.Find("questionMarkSlab").gameObject.activeSelf).Select(d => d.name);
            Assert.Equal(new[] { "DoodadExtraMoves", "DoodadRadiusDestroyer", "DoodadPowerPieces", "DoodadDailyQuests" }, dropped);
            // A doodad not reached yet, tapped, shows its bubble with the level to complete (the one before its unlock level).
            run.ClosePopups();
            Assert.Contains("Body: Complete Level\n  Level: " + (GameFeaturesManager.GetUnlockLevelForGameFeature(FeatureType.Tournament) - 1), run.Do("tap DoodadTournament", "wait 1", "screen"));
        }
    }

    [Fact]
    public void ABoosterBoughtWithCoinsAtTheLevelStartIsTakenIntoTheLevel()
    {
        using (var run = new GameRun())
        {
            Complete(run, 6, 1);
            // The player is given one coin less than the booster's price, so the first buy has to
            // fail.
            int price = run.Get<ShopManager>().GetShopItemFromBoosterType(StartBoosterType.PowerPieces).CurrencyPrice;
            run.Get<UserSettingsManager>().AddCoins(price - 1, "test");
            run.Restart();
            var settings = run.Get<UserSettingsManager>();
            run.Do("tap StartGame", "wait 5");
            run.ClosePopups();
            run.Do("tap Dot6");
            Assert.True(run.Top.GetComponentInChildren<LevelScoreList>().playWithFriendsPivot.activeSelf);
            run.Do("tap BoostButtonClicked boostButtons0/StartBoosterButton");
            Assert.IsType<PurchaseProgressView>(run.Top);

            // One coin short, the shop opens instead and nothing is bought.
            int boosters = run.Get<BoostManager>().GetNumberOfBoosters(StartBoosterType.PowerPieces);
            run.Do("tap BuyClicked", "wait 1");
            Assert.IsType<ShopView>(run.Top);
            run.Do("tap CloseClicked", "wait 1");
            Assert.Equal(price - 1, settings.GetCoins());
            Assert.Equal(boosters, run.Get<BoostManager>().GetNumberOfBoosters(StartBoosterType.PowerPieces));

            // One more coin makes the balance equal the price, so the buy spends it all and leaves
            // 0.
            settings.AddCoins(1, "test");
            run.Do("tap BuyClicked", "wait 1");
            Assert.Equal(0, settings.GetCoins());
            run.Do("tap StartClicked", "wait 5");
            Assert.Equal(6, run.Get<LevelSession>().LevelId);
            Assert.Contains(StartBoosterType.PowerPieces, run.Get<LevelSession>().StartingBoosters);
        }
    }

    [Fact]
    public void WithNoLivesTheMapOffersUnlimitedLivesThenThePromotionAndAVideoForALife()
    {
        using (var run = new GameRun())
        {
            Complete(run, 1, 1);
            // Zero lives are saved before Restart, so tapping a dot opens the no-lives view
            // instead of the level start.
            run.Get<UserSettingsManager>().Lives = 0;
            run.Restart();
            run.Do("tap StartGame", "wait 5");
            run.ClosePopups();
            run.Do("tap Dot1");
            Assert.IsType<NoMoreLivesView>(run.Top);
            // A remote configuration giving two days of unlimited lives offers them all, in hours.
            var configuration = run.Get<Synetro.ConfigurationManager>();
            // Hashtable.Clone is shallow, so the inner LivesConfig table is cloned too before
            // being changed; otherwise the write would alter the live configuration before
            // UpdateConfiguration runs.
            Hashtable raw = (Hashtable)configuration.RawConfiguration.Clone(), lives = (Hashtable)((Hashtable)raw["LivesConfig"]).Clone();
            // 2 * 86400 seconds is two days, which the offer text is expected to show as 48 hours.
            lives["InfiniteLivesDurationInSeconds"] = 2 * 86400;
            raw["LivesConfig"] = lives;
            configuration.UpdateConfiguration(raw);
            Assert.Contains("Buy 1000 or more coins and receive 48 hours of Unlimited Lives!", run.Do("tap UnlimitedLivesClicked", "screen"));
            run.Do("tap ButtonContinueClicked", "wait 1");
            Assert.IsType<ShopView>(run.Top);
            run.Do("tap CloseClicked", "wait 1");
            Assert.IsType<NoMoreLivesView>(run.Top);
            // Closed, the lives offer is followed by the out-of-lives promotion.
            run.Do("tap CloseClicked", "wait 2");
            Assert.IsType<CookieCatsAdView>(run.Top);

            // Watching a video gives one life and starts the timer that governs the next one.
            run.Do("tap Dismiss", "wait 1", "tap Dot1", "tap WatchVideoClicked");
            Assert.Equal(1, run.Get<UserSettingsManager>().Lives);
            Assert.True(run.Get<WatchVideoEarnLifeManager>().IsTimerActive());
        }
    }

    [Fact]
    public void CoinsAndLivesSurviveARestartOfThePlayer()
    {
        using (var run = new GameRun())
        {
            // After Restart the map text must still show the 45 coins and 2 lives set here, which
            // proves both were saved.
            Complete(run, 1, 3);
            run.Get<UserSettingsManager>().AddCoins(45, "test");
            run.Get<UserSettingsManager>().Lives = 2;
            run.Restart();
            string map = run.Do("tap StartGame", "wait 5", "screen");
            Assert.Contains("coins: 45", map);
            Assert.Contains("livesLabel: 2", map);
        }
    }

    [Fact]
    public void UnpaidTheShopRefusesAndThePaidBiggestPackPaysTheLivesRefillAndUnlimitedLives()
    {
        using (var run = new GameRun())
        {
            Complete(run, 1, 1);
            run.Get<UserSettingsManager>().Lives = 0;
            run.Restart();
            run.Do("tap StartGame", "wait 5");
            run.ClosePopups();
            run.Do("tap Dot1", "tap RefillClicked");
            Assert.IsType<ShopView>(run.Top);

            // Without MarkNextPurchasePaid the purchase is refused and no coins arrive.
            string refused = run.Do("tap BuyClicked", "wait 1", "screen");
            Assert.Contains("The purchase was not completed.", refused);
            Assert.Equal(0, run.Get<UserSettingsManager>().GetCoins());

            run.Get<InAppPurchaseManager>().MarkNextPurchasePaid();
            // The purchase is now marked paid, and two NextPackClicked taps move from the first
            // pack to the third before buying.
            run.Do("tap NextPackClicked", "tap NextPackClicked", "tap BuyClicked", "wait 1");
            // The expected balance is 1200 + 200 - 20 = 1380 coins, left after the refill is paid;
            // lives are back at the maximum of 5.
            Assert.Equal(1200 + 200 - 20, run.Get<UserSettingsManager>().GetCoins());
            Assert.Equal(5, run.Get<UserSettingsManager>().Lives);
            Assert.True(run.Get<LivesManager>().HasInfiniteLives());
        }
    }

    [Fact]
    public void ARemoteConfigurationReleasingFewerLevelsShortensTheMap()
    {
        using (var run = new GameRun())
        {
            Complete(run, 1, 1);
            run.Restart();
            // Under the default configuration the map reaches at least Dot10.
            Assert.Contains("Dot10:", run.Do("tap StartGame", "wait 5", "screen"));

            var configuration = run.Get<Synetro.ConfigurationManager>();
            Hashtable raw = (Hashtable)configuration.RawConfiguration.Clone();
            // LevelReleaseConfig is replaced by a table releasing 4 levels, so only Dot0 to Dot3
            // remain once the map is rebuilt by leaving the map and starting again.
            raw["LevelReleaseConfig"] = new Hashtable { { "ReleasedLevels", 4 } };
            configuration.UpdateConfiguration(raw);
            run.ClosePopups();
            string map = run.Do("tap ExitButtonClicked", "wait 2", "tap StartGame", "wait 5", "screen");
            Assert.Contains("Dot3:", map);
            Assert.DoesNotContain("Dot4:", map);
        }
    }

    /// <summary>A player who has won the eight levels before the first gate, before its closed gate on the map.</summary>
    static GameRun AtGate(int coins)
    {
        // The caller owns the returned run and must dispose of it; levels 0 to 7 are won and Dot8
        // is the closed gate.
        var run = new GameRun();
        Complete(run, 8, 1);
        run.Get<UserSettingsManager>().AddCoins(coins, "test");
        run.Restart();
        run.Do("tap StartGame", "wait 5");
        run.ClosePopups();
        Assert.Contains("Dot8: Gate closed", run.Do("tap DotClicked Dot8", "wait 3", "screen"));
        Assert.IsType<UnlockMoreLevelsView>(run.Top);
        return run;
    }

    [Fact]
    public void AClosedGateIsUnlockedWithCoins()
    {
        using (var run = AtGate(100))
        {
            Assert.Contains("Dot8: Gate open", run.Do("tap UnlockClicked", "wait 5", "screen"));
            // Starting from 100 coins, 50 remain, so opening the gate costs 50.
            Assert.Equal(50, run.Get<UserSettingsManager>().GetCoins());
        }
    }

    [Fact]
    public void APlayerBackAfterDaysAwayGetsExtraMovesOnTheNextLevels()
    {
        using (var run = new GameRun())
        {
            Complete(run, 4, 1);
            // LastSeen is set to Unix seconds from four days ago and saved to the private
            // settings, so the Restart below reads it.
            run.Get<UserSettingsManager>().ReengagementRewardsState.LastSeen = System.DateTimeOffset.UtcNow.AddDays(-4).ToUnixTimeSeconds();
            run.Get<UserSettingsManager>().SaveLocalPrivateUserSettings();
            run.Restart();
            run.Do("tap StartGame", "wait 5");
            run.ClosePopups();
            run.Do("tap Dot4", "tap StartClicked", "wait 5");
            Assert.Equal(4, run.Get<LevelSession>().LevelId);
            Assert.Contains(StartBoosterType.ExtraMoves, run.Get<LevelSession>().StartingBoosters);
        }
    }

    [Fact]
    public void NotificationRewards_AreCelebratedOnTheMapAndAGateKeyOpensTheGate()
    {
        using (var run = AtGate(0))
        {
            // With 0 coins, the only way the gate can open is the received gate unlocker.
            run.Get<RemoteNotificationManager>().ReceiveNotificationItems(RemoteNotificationManager.ReceivedItems.GateUnlocker, 1);
            Assert.Contains("A little something from the Goodies!", run.Do("wait 2", "screen"));
            Assert.Contains("Dot8: Gate open", run.Do("tap OkClicked", "wait 5", "screen"));
            // Accepting the reward uses it up, so no items stay pending.
            Assert.Empty(run.Get<RemoteNotificationManager>().GetPendingItems());
        }
    }

    // ---- the rules they rest on ----

    [Fact]
    public void Lives_ComeBackOnePerPeriodWhileAwayUpToTheMaximum()
    {
        using (var run = new GameRun())
        {
            int period = run.Get<Synetro.ConfigurationManager>().GetConfig<LivesConfig>().LifeRegenerationTime;
            run.Get<UserSettingsManager>().Lives = 1;
            // With 1 life and the last regeneration 2.5 periods ago, two whole periods have
            // passed: Restart gives 1 + 2 = 3 lives, and the next one is due in about half a
            // period, within 5 seconds.
            SetLastLifeRegeneration(DateTime.UtcNow.AddSeconds(-2.5 * period));
            run.Restart();
            Assert.Equal(3, run.Get<UserSettingsManager>().Lives);
            Assert.InRange(run.Get<LivesManager>().GetSecondsUntilNextLife(), period / 2 - 5, period / 2 + 5);

            // Being away 100 periods would add far more, but lives stop at the maximum of 5.
            SetLastLifeRegeneration(DateTime.UtcNow.AddSeconds(-100.0 * period));
            run.Restart();
            Assert.Equal(5, run.Get<UserSettingsManager>().Lives);
        }
    }

    [Fact]
    public void Lives_UnlimitedLivesTakeNoneAndAFullCountStartsTheClockOnlyWhenOneIsUsed()
    {
        using (var run = new GameRun())
        {
            int period = run.Get<Synetro.ConfigurationManager>().GetConfig<LivesConfig>().LifeRegenerationTime;
            var lives = run.Get<LivesManager>();
            var settings = run.Get<UserSettingsManager>();
            settings.Lives = 5;
            // Using one life from a full 5 starts the clock at a whole period, less the few
            // seconds already spent.
            lives.UseLife();
            Assert.Equal(4, settings.Lives);
            Assert.InRange(lives.GetSecondsUntilNextLife(), period - 5, period);

            // 600 seconds of unlimited lives also fill lives back to 5, and using a life then
            // takes none; more than 590 seconds left allows for the time spent in between.
            lives.SetInfiniteLives(600);
            Assert.Equal(5, settings.Lives);
            lives.UseLife();
            Assert.Equal(5, settings.Lives);
            Assert.True(lives.GetTimeLeftForInfiniteLives() > 590);
        }
    }

    // ---- helpers: what the player does ----

    static void Complete(GameRun run, int levels, int stars)
    {
        // Saves a result for levels 0 to levels - 1 of the Main database, each with the given
        // stars and a score of 1000 per star, so 3 stars gives 3000.
        MainLevelDatabase main = run.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>("Main");
        for (int i = 0; i < levels; i++)
            main.GetLevel(i).SaveResult(stars, 1000 * stars);
    }

    static void SetLastLifeRegeneration(DateTime time)
    {
        // Writes the time as whole Unix seconds, in text, under the secured preference key that
        // the lives manager reads on Restart.
        SynetroPlayerPrefs.SetSecuredString("LivesManagerLastLifeRegeneration", ((long)(time - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString());
    }
}
