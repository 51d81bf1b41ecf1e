using System.Linq;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;
using Xunit;

/// <summary>
/// The timed events, offers and social features driven from the player as a player reaches them.
/// </summary>
public class EventTests
{
    /// <summary>A player who has won the first main levels, at the title after a new start.</summary>
    static GameRun AtTitle(int levelsWon)
    {
        var run = new GameRun();
        var db = MainProgressionManager.Instance.GetDatabase();
        for (int i = 0; i < levelsWon; i++)
            db.GetLevel(i).SaveResult(3, 1000);
        run.Restart();
        return run;
    }

    /// <summary>The same player on the map.</summary>
    static GameRun OnMap(int levelsWon)
    {
        var run = AtTitle(levelsWon);
        run.Do("tap StartGame", "wait 3");
        return run;
    }

    /// <summary>Opens the dot's level start, plays the level to its goal and taps the result's button.</summary>
    static void WinLevel(GameRun run, string dot, string then = "BackClicked", int length = 8)
    {
        run.Do("tap DotClicked " + dot, "wait 2", "tap StartClicked", "wait 3");
        run.PlayToGoal(length);
        run.Do("wait 3", "tap " + then, "wait 5");
    }

    static int Coins(GameRun run) { return run.Get<UserSettingsManager>().GetCoins(); }

    [Fact]
    public void TheNoAdsTrialFromTheMapPopupTurnsInterstitialsOffForItsPeriodAlsoAfterARestart()
    {
        using (var run = AtTitle(1))
        {
            var noAds = run.Get<AdFreePeriodEndManager>();
            Assert.False(noAds.IsAdsDisabled);

            run.Do("tap StartGame", "wait 3");
            run.ClosePopups(typeof(NoAdsTrialView));
            Assert.IsType<NoAdsTrialView>(run.Top);
            Assert.Contains("price: $1.99", run.Do("screen")); // the store's price of the subscription the configuration's shop names
            run.Do("tap OnActivateButtonClicked", "wait 2");
            Assert.True(noAds.IsTrialActive);

            // The session's start and a level quit show no interstitial while the trial runs.
            run.Restart();
            int shown = run.Get<AdManager>().PersistedTotalInterstitialsShown;
            run.Do("tap StartGame", "wait 3");
            run.ClosePopups();
            QuitLevel(run);
            Assert.Equal(shown, run.Get<AdManager>().PersistedTotalInterstitialsShown);

            // The trial ends in the session: its end offer shows on the way back to the map, then ads are on again.
            run.Get<UserSettingsManager>().AdFreePeriodEndManagerState.TrialExpirationDate = System.DateTime.UtcNow;
            QuitLevel(run);
            Assert.IsType<NoAdsSubscriptionView>(run.Top);
            run.ClosePopups();
            QuitLevel(run);
            Assert.Equal(shown + 1, run.Get<AdManager>().PersistedTotalInterstitialsShown);
        }
    }

    static void QuitLevel(GameRun run)
    {
        run.Do("tap Dot1", "tap StartClicked", "wait 5", "tap SettingsButtonClicked", "tap QuitClicked", "wait 5");
    }

    [Fact]
    public void TheVipReminderShowsWhenLevel70OpensAndVipComesOnlyWithAPaidPurchaseWithItsStartBonusOnce()
    {
        using (var run = OnMap(69))
        {
            run.ClosePopups();
            WinLevel(run, "Dot69");
            // The rush's present comes first.
            run.ClosePopups(typeof(VipProgramNotSubscriberView));
            Assert.IsType<VipProgramNotSubscriberView>(run.Top);
            run.Do("tap ButtonBuyClicked", "wait 2");
            Assert.False(run.Get<VipManager>().UserIsVip());
            Assert.IsType<VipProgramNotSubscriberView>(run.Top);

            int coins = Coins(run) + run.Get<Synetro.ConfigurationManager>().GetConfig<VipProgramConfig>().StartBonus;
            run.Get<InAppPurchaseManager>().MarkNextPurchasePaid();
            run.Do("tap ButtonBuyClicked", "wait 2");
            Assert.True(run.Get<VipManager>().UserIsVip());
            Assert.Equal(coins, Coins(run));

            // The day's bonus is not given again on the day of the purchase.
            run.Restart();
            Assert.True(run.Get<VipManager>().UserIsVip());
            Assert.Equal(coins, Coins(run));
        }
    }

    [Fact]
    public void AWonQuestLevelMovesTheLadderOnAndPaysOnceAndTheNextDayIsAChest()
    {
        using (var run = OnMap(4))
        {
            run.Do("tap OkClicked", "wait 2", "tap DismissClicked", "wait 8");
            Assert.IsType<DailyQuestView>(run.Top);
            var quests = run.Get<DailyQuestManager>();
            int done = quests.GetCompletedQuestNumber();
            int coins = Coins(run);

            PlayQuest(run);
            Assert.IsType<DailyQuestView>(run.Top);
            run.Do("tap ButtonClaimRewardClicked", "wait 5", "tap ButtonClaimRewardClicked", "wait 5");
            Assert.Equal(done + 1, quests.GetCompletedQuestNumber());
            Assert.Equal(coins + quests.GetDailyQuestInfo(done).Coins, Coins(run));

            // Playing again today costs the skip price.
            coins = Coins(run);
            run.Do("tap ButtonSkipWaitingClicked", "wait 3");
            Assert.Equal(coins - run.Get<Synetro.ConfigurationManager>().GetConfig<DailyQuestConfig>().DailyQuestSkipPrice, Coins(run));
            Assert.False(quests.HasQuestBeenCompletedToday());

            // The next day is a chest: its claim pays coins and a booster once and the ladder moves on.
            Assert.True(quests.IsChest(quests.GetDailyQuestInfo(done + 1).VisualType));
            coins = Coins(run);
            PlayQuest(run);
            run.Do("tap ButtonClaimRewardClicked", "wait 8", "tap ButtonClaimRewardClicked", "wait 8");
            Assert.False(quests.HasPendingReward());
            Assert.Equal(done + 2, quests.GetCompletedQuestNumber());
            Assert.Equal(coins + quests.GetDailyQuestInfo(done + 1).Coins, Coins(run));
            // The overlay over the booster's icon shows how many the player owns.
            Assert.Contains("amount: " + run.Get<BoostManager>().GetNumberOfBoosters(quests.GetDailyQuestInfo(done + 1).Booster), run.Do("screen"));
        }
    }

    /// <summary>Plays today's quest level from the ladder to its goal and comes back to the ladder.</summary>
    static void PlayQuest(GameRun run)
    {
        run.Do("tap ButtonPlayClicked", "wait 3", "tap StartClicked", "wait 3");
        run.PlayToGoal();
        run.Do("wait 3", "tap BackClicked", "wait 5", "tap DismissClicked", "wait 2");
    }

    [Fact]
    public void WinningLevel5CompletesItsMission()
    {
        using (var run = OnMap(4))
        {
            run.ClosePopups();
            var achievements = run.Get<AchievementsManager>();
            MissionDefinition completeLevel5 = achievements.GetMissionDefinition(0);
            run.Do("tap DotClicked Dot4", "wait 2", "tap StartClicked", "wait 3");
            run.PlayToGoal();
            Assert.True(achievements.IsMissionCompleted(completeLevel5));
        }
    }

    [Fact]
    public void ABoughtTicketJoinsAndThePlayedLevelsPutTheBestScoresOnTheLeaderboard()
    {
        using (var run = OnMap(9))
        {
            run.ClosePopups();
            run.Get<UserSettingsManager>().AddCoins(20, "test");
            run.Do("tap TournamentButtonClicked", "wait 3");
            Assert.IsType<TournamentSelectView>(run.Top);
            // No ticket yet: joining opens the ticket shop, and a ticket bought with coins joins.
            run.Do("tap JoinButtonClicked", "wait 2");
            Assert.IsType<TicketShopView>(run.Top);
            run.Do("tap BuyClicked", "wait 1", "tap BuyClicked", "wait 4");
            Assert.Equal(0, Coins(run));
            Assert.True(run.Get<TournamentCloudManager>().TournamentJoined);
            // A first tournament, at Bronze: its tutorial runs over the map.
            Assert.IsType<TournamentTutorialMessage>(run.Top);
            run.Do("tap Dismissed", "tap Dismissed", "tap Dismissed", "tap Dismissed");
            Assert.IsType<TournamentViewButtons>(run.Top);

            // The server fails: the won level's score waits for a retry.
            var cloud = run.Get<CloudClient>().Cloud;
            cloud.FailRequests = true;
            WinLevel(run, "TournamentDot0");
            int best = run.Get<LevelSession>().Points;
            Assert.IsType<TournamentSubmitScoreView>(run.Top);
            cloud.FailRequests = false;
            run.Do("tap RetryClicked", "wait 2");
            Assert.IsNotType<TournamentSubmitScoreView>(run.Top);

            // Played again with short chains: the level keeps its best score.
            WinLevel(run, "TournamentDot0", "BackClicked", 3);
            Assert.True(run.Get<LevelSession>().Points < best);
            Assert.Equal(best, run.Get<TournamentManager>().GetScoreForDot(0));

            // The last of the tournament's six levels won: the tournament is completed; a level's start lists the player first.
            for (int dot = 1; dot < 6; dot++)
                WinLevel(run, "TournamentDot" + dot);
            Assert.IsType<TournamentCompletedView>(run.Top);
            run.ClosePopups(typeof(TournamentViewButtons));
            Assert.Contains("nameLabel: 1. You", run.Do("tap DotClicked TournamentDot0", "wait 3", "screen"));

            // The server outlives the game: after a restart the leaderboard shows the sum of the levels' best scores.
            int total = Enumerable.Range(0, 6).Sum(run.Get<TournamentManager>().GetScoreForDot);
            run.Restart();
            run.Do("tap StartGame", "wait 3");
            run.ClosePopups();
            run.Do("tap TournamentButtonClicked", "wait 3");
            Assert.Contains("nameLabel: You\n  scoreLabel: " + total.ToString("N0"), run.Do("tap LeaderboardClicked", "wait 3", "screen"));
        }
    }

    [Fact]
    public void AnotherTierPickedInTheGridMovesTheTicketPanelToIt()
    {
        using (var run = OnMap(22))
        {
            run.ClosePopups();
            run.Do("tap TournamentButtonClicked", "wait 3");
            TicketPanel panel = run.Top.GetComponentInChildren<TicketPanel>();
            Assert.Equal(1.2f, panel.silverTicket.localScale.x);
            run.Do("tap BronzeClicked", "wait 2");
            Assert.Equal(new[] { 1.2f, 1f }, new[] { panel.bronzeTicket.localScale.x, panel.silverTicket.localScale.x });
        }
    }

    [Fact]
    public void EachWonMasteryLevelOpensTheNextAndTheLastPaysTheReward()
    {
        using (var run = OnMap(3))
        {
            Assert.IsType<MasteryChallengeStartView>(run.Top);
            run.Do("tap BeginClicked", "wait 3", "tap DotClicked Dot0", "wait 2");
            int coins = Coins(run);
            for (int level = 0; level < 3; level++)
            {
                run.Do("tap StartClicked", "wait 3");
                run.PlayToGoal();
                Assert.IsType<MasteryChallengeLevelCompletedView>(run.Top);
                Assert.Equal(level, MasteryChallengeManager.Instance.GetFarthestCompletedLevel);
                string map = run.Do("tap OnClose", "wait 3", "screen");
                Assert.Contains("lvlNumber: " + (level + 1) + "\n  completedRoot: completed", map);
            }
            Assert.IsType<MasteryChallengeRewardView>(run.Top);
            run.Do("tap OnClaimClicked", "wait 3");
            var reward = MasteryChallengeManager.Instance.Config.RewardPackage.Items;
            Assert.Equal(coins + reward.Where(i => i.ItemId == "Coin").Sum(i => i.Amount), Coins(run));
        }
    }

    [Fact]
    public void PlayedChallengeLevelsAreSubmittedAFailedSubmitIsOfferedAgainAndTheChestIsClaimed()
    {
        using (var run = OnMap(9))
        {
            // Two popups a map opening: the challenge's offer comes on the third one, after the no-ads offer.
            run.Do("tap Dismiss", "wait 2", "tap ButtonNo", "wait 2", "escape", "wait 2", "tap StartGame", "wait 5", "tap Dismiss", "wait 2");
            run.Do("tap Dismiss", "wait 2", "escape", "wait 2", "tap StartGame", "wait 5", "tap Dismiss", "wait 2");
            Assert.Contains("titleLabel: Challenge", run.Do("screen"));
            run.Do("tap ButtonYes", "wait 5");

            // The server refuses the first level's submit: the map offers it again until it goes through.
            var cloud = run.Get<CloudClient>().Cloud;
            cloud.FailingMethods.Add("challenge/submit");
            WinLevel(run, "Dot0");
            Assert.IsType<ChallengeSubmitLevelCompletedView>(run.Top);
            run.Do("tap RetryClicked", "wait 1");
            Assert.IsType<ChallengeSubmitLevelCompletedView>(run.Top);
            cloud.FailingMethods.Clear();
            run.Do("tap RetryClicked", "wait 1");
            Assert.IsNotType<ChallengeSubmitLevelCompletedView>(run.Top);
            Assert.Single(cloud.Server.ChallengeSubmissions);

            // The map shows what went through: the first chest can be claimed, the last level is done.
            WinLevel(run, "Dot1");
            WinLevel(run, "Dot3");
            Assert.Contains("playerNumberStatus: Claim!", run.Do("screen"));
            Assert.Contains("eventTimer: Completed", run.Do("screen"));

            // The second chest needs another player: it shows its rewards, locked.
            run.Do("tap DotClicked Dot4", "wait 1");
            Assert.True(Assert.IsType<ChallengeChestView>(run.Top).pivotLocked.activeSelf);
            // The map refreshes as the chest closes: the avatar stays on the dot after the last level won.
            Assert.Contains("Avatar: You: Dot4", run.Do("tap Dismiss", "wait 1", "screen"));
            run.Do("tap DotClicked Dot2", "wait 1", "tap ClaimReward", "wait 2");
            Assert.Contains("playerNumberStatus: Claimed!", run.Do("screen"));
        }
    }

    [Fact]
    public void TheLastTreasureHuntLevelWonOpensTheChestWhichPays()
    {
        using (var run = OnMap(9))
        {
            run.Do("tap Dismiss", "wait 2", "tap ButtonYes", "wait 3");
            Assert.IsType<TreasureHuntMapButtonView>(run.Top);
            WinLevel(run, "Dot0");
            WinLevel(run, "Dot1");
            int coins = Coins(run);
            WinLevel(run, "Dot2", "PlayNextClicked");
            // The chest gives its items (the configuration's 200 coins and a booster) as it opens.
            Assert.IsType<TreasureHuntRewardView>(run.Top);
            Assert.Equal(coins + 200, Coins(run));
        }
    }

    [Fact]
    public void EachRunningEventIsEnteredAgainFromItsMapButtonAfterItsPopupAndARestart()
    {
        using (var run = OnMap(4))
        {
            // The one-time popups, dismissed over two visits: quests' unlock and ladder, the challenge's start, the hunt's "Later", the promotion.
            run.Do("tap OkClicked", "wait 2", "tap DismissClicked", "wait 8", "tap ButtonCloseClicked", "wait 2", "tap Dismiss", "wait 2");
            run.Do("escape", "wait 2", "tap StartGame", "wait 3", "tap ButtonNo", "wait 2", "tap Dismiss", "wait 2");
            run.Restart();
            run.Do("tap StartGame", "wait 3");
            run.ClosePopups();
            // The hunt's schedule (from unix time "start", a new hunt every "period" seconds, each "duration" long) leaves this many days.
            var hunt = ((System.Collections.ArrayList)run.Get<Synetro.ConfigurationManager>().RawConfiguration["FeatureSchedule"]).Cast<System.Collections.Hashtable>().First(f => (string)f["id"] == "treasure-hunt");
            long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(), start = System.Convert.ToInt64(hunt["start"]), period = System.Convert.ToInt64(hunt["period"]);
            long left = start + (now - start) / period * period + System.Convert.ToInt64(hunt["duration"]) - now;
            string map = run.Do("screen");
            foreach (string button in new[] { "treasureHuntTimeLeftLabel: " + left / 86400 + " days", "titleLabel: Busy Bee Challenge", "dailyQuestButton: Daily Quests", "dailyQuestBadgeLabel: 1", "ButtonCookieCatsAd: Cookie Cats" })
                Assert.Contains(button, map);

            run.Do("tap TreasureHuntButtonClicked", "wait 3");
            Assert.IsType<TreasureHuntMapButtonView>(run.Top);
            run.Do("tap ExitButtonClicked", "wait 3");
            run.ClosePopups();
            run.Do("tap DailyQuestButtonClicked", "wait 3");
            Assert.IsType<DailyQuestView>(run.Top);
            run.Do("tap ButtonCloseClicked", "wait 2", "tap CrossPromotionButtonClicked", "wait 2");
            Assert.Contains("iconsLabel: CookieCats", run.Do("screen"));
            run.Do("tap CloseClicked", "wait 2", "tap OnClicked", "wait 3");
            Assert.IsType<MasteryChallengeMapButtonView>(run.Top);
        }
    }

    [Fact]
    public void LevelRushPresentsAndTheThemeHuntRewardGrantTheirItemsOnceAndTheHuntEnds()
    {
        using (var run = OnMap(2))
        {
            // The rush counts from here: its presents stand two and four levels on. This map offers the mastery
            // challenge and the treasure hunt. Two more levels won and four of the hunt's five items found; the next
            // map opening gives the first present.
            run.ClosePopups();
            var db = MainProgressionManager.Instance.GetDatabase();
            db.GetLevel(2).SaveResult(3, 1000);
            db.GetLevel(3).SaveResult(3, 1000);
            var hunt = run.Get<UserSettingsManager>().ThemeHuntManagerState;
            hunt.CollectedItems = 4;
            run.Get<UserSettingsManager>().ThemeHuntManagerState = hunt;
            run.Restart();
            run.Do("tap StartGame", "wait 3");
            run.ClosePopups();

            int coins = Coins(run);
            var boosts = run.Get<BoostManager>();
            int painters = boosts.GetNumberOfBoosters(StartBoosterType.PiecePainter), destroyers = boosts.GetNumberOfBoosters(StartBoosterType.ColorDestroyer);
            WinLevel(run, "Dot4");
            Assert.IsType<LevelRushRewardView>(run.Top);
            run.Do("tap Claim", "wait 15");
            Assert.IsType<ThemeHuntRewardView>(run.Top);
            run.Do("tap OnClaimClicked", "wait 5");
            Assert.Equal(coins + 5 + 3, Coins(run));
            Assert.Equal(painters + 1, boosts.GetNumberOfBoosters(StartBoosterType.PiecePainter));
            Assert.Equal(destroyers + 1, boosts.GetNumberOfBoosters(StartBoosterType.ColorDestroyer));

            // The hunt's time runs out: the next map shows its end once, and no reward again.
            var themeHunt = FeatureManager.GetFeatureHandler<VelviNia.PuzzleGame.ThemeHunt.ThemeHuntManagerBase>();
            themeHunt.GetActivatedFeature().FeatureData.EndDate = System.DateTime.UtcNow.AddDays(-1);
            run.Do("tap ExitButtonClicked", "wait 5");
            Assert.Contains("messageLabel: The hunt is over: you found every item!", run.Do("screen"));
            Assert.Equal("caught_all", run.Top.GetComponentInChildren<SkeletonAnimation>().AnimationName);
            Assert.False(themeHunt.HasActiveFeature());
            Assert.Equal(coins + 5 + 3, Coins(run));
        }
    }

    [Fact]
    public void ConfiguredPromotionShowsOnTheMap()
    {
        using (var run = OnMap(9))
        {
            // The session's first popups fill the map's popups for this visit; the promotion comes after a level.
            run.ClosePopups();
            WinLevel(run, "Dot9");
            run.ClosePopups(typeof(CookieCatsAdView));
            Assert.IsType<CookieCatsAdView>(run.Top);
            run.Do("tap VisitStore", "wait 2");
            Assert.Contains("cookiecats", UnityEngine.Application.LastOpenedURL);
        }
    }

    [Fact]
    public void FacebookConnectIsRefusedAndTheGameGoesOn()
    {
        using (var run = AtTitle(3))
        {
            run.Do("tap ConnectButtonClicked", "wait 3");
            Assert.False(run.Get<FacebookClient>().IsSessionValid);
            Assert.IsType<IntroView>(run.Top);
            run.Do("tap StartGame", "wait 3");
            Assert.NotNull(UIViewManager.Instance.FindView<MapView>());
            run.ClosePopups();
            run.Do("tap DotClicked Dot3", "wait 2");
            Assert.Contains("tapped LevelScoreList", run.Do("tap FacebookPlayWithFriendsClicked", "wait 3"));
            Assert.True(run.Top.GetComponentInChildren<LevelScoreList>().playWithFriendsPivot.activeSelf);
            run.Do("tap StartClicked", "wait 5");
            Assert.Equal(3, run.Get<LevelSession>().LevelId);
        }
    }

}
