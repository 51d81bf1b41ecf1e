using System.Collections;
using System.Linq;
using Fibers;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;
using Xunit;

/// <summary>
/// The timed events, offers and social features (jobs J15-J25), driven from the player as a player reaches them.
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

    /// <summary>Plays the level whose start view is open to a win: the result GameView closes with.</summary>
    static void WinLevel(GameRun run, int points = 5000, string then = "BackClicked")
    {
        run.Do("tap StartClicked", "wait 3");
        for (int i = 0; i < 40 && UICamera.InputDisabled; i++)
            run.Do("wait 0.5");
        var game = UIViewManager.Instance.FindView<GameView>();
        game.Close(new GameView.GameResult { GameResultType = GameView.GameResult.ResultType.Won, points = points, stars = 3, anyMoveMade = true });
        run.Do("wait 8", "tap " + then, "wait 5");
    }

    /// <summary>Runs a game coroutine to its end the way a fiber runs it, a frame at a time.</summary>
    static void RunToEnd(GameRun run, IEnumerator routine)
    {
        var fiber = new Fiber();
        fiber.Start(routine);
        for (int i = 0; i < 600 && !fiber.IsTerminated; i++)
            run.Player.Frames(1);
    }

    /// <summary>Dismisses the map popups of this start.</summary>
    static void ClosePopups(GameRun run)
    {
        for (int i = 0; i < 6 && !(run.Top is MapViewButtons); i++)
            run.Do(run.Top is DailyQuestView ? "wait 8" : "wait 0", "tap Dismiss", "tap DismissClicked", "tap OkClicked", "tap ButtonNo", "tap ButtonCloseClicked", "wait 1");
    }

    static int Coins(GameRun run) { return run.Get<UserSettingsManager>().GetCoins(); }

    static void SolveLevel(GameRun run, GameFlow.LevelType type, LevelProxy level, int humanNumber)
    {
        // What GameFlow.HandleWin tells the game after a won level.
        run.Get<GameEventManager>().Emit(GameEventType.LevelSolved, new GameFlow.LevelFlowParameters { levelType = type, levelProxy = level, levelIndex = level.Index }, humanNumber);
    }

    [Fact]
    public void J15_NoAdsTrialFromMapPopupTurnsAdsOffAlsoAfterARestart()
    {
        using (var run = AtTitle(1))
        {
            var noAds = run.Get<AdFreePeriodEndManager>();
            Assert.False(noAds.IsAdsDisabled);

            run.Do("tap StartGame", "wait 3");
            for (int i = 0; i < 4 && !(run.Top is NoAdsTrialView); i++)
                run.Do("tap OkClicked", "tap Dismiss", "tap ButtonNo", "wait 1");
            Assert.IsType<NoAdsTrialView>(run.Top);
            Assert.Contains("price: $1.99", run.Do("screen")); // the store's price of the subscription the configuration's shop names
            run.Do("tap OnActivateButtonClicked", "wait 2");
            Assert.True(noAds.IsTrialActive);
            Assert.True(run.Get<AdManager>().AdsHiddenForPurchase);

            run.Restart();
            Assert.True(run.Get<AdManager>().AdsHiddenForPurchase);
        }
    }

    [Fact]
    public void J16_VipReminderShowsOnlyAtLevel70()
    {
        using (var run = OnMap(68))
        {
            ClosePopups(run);
            run.Do("tap DotClicked Dot68", "wait 2");
            WinLevel(run); // human level 69 opens: the map asks its popups, no reminder
            Assert.DoesNotContain("VipReminderPopup", MapPopupManager.Instance.LastShownPopups);
            ClosePopups(run);
            run.Do("tap DotClicked Dot69", "wait 2");
            WinLevel(run); // human level 70 opens
            Assert.IsType<VipProgramNotSubscriberView>(run.Top);
        }
    }

    [Fact]
    public void J16_VipComesOnlyWithAPaidPurchaseAndGivesItsStartBonusOnce()
    {
        using (var run = OnMap(3))
        {
            ClosePopups(run);
            UIViewManager.Instance.ShowView<VipProgramNotSubscriberView>();
            run.Do("wait 1", "tap ButtonBuyClicked", "wait 2");
            Assert.False(run.Get<VipManager>().UserIsVip());
            Assert.IsType<VipProgramNotSubscriberView>(run.Top);

            int coins = Coins(run) + run.Get<Synetro.ConfigurationManager>().GetConfig<VipProgramConfig>().StartBonus;
            run.Get<InAppPurchaseManager>().MarkNextPurchasePaid();
            run.Do("tap ButtonBuyClicked", "wait 2");
            Assert.True(run.Get<VipManager>().UserIsVip());
            Assert.Equal(coins, Coins(run));

            run.Get<VipManager>().UserBoughtVipSubscription();
            Assert.Null(run.Get<VipManager>().ClaimDayBonus());
            Assert.Equal(coins, Coins(run));
        }
    }

    [Fact]
    public void J17_WonQuestLevelMovesLadderOnAndGrantsReward()
    {
        using (var run = OnMap(4))
        {
            run.Do("tap OkClicked", "wait 2", "tap DismissClicked", "wait 8");
            Assert.IsType<DailyQuestView>(run.Top);
            var quests = run.Get<DailyQuestManager>();
            int done = quests.GetCompletedQuestNumber();
            int coins = Coins(run);

            run.Do("tap ButtonPlayClicked", "wait 3");
            WinLevel(run);
            run.Do("tap DismissClicked", "wait 2");
            Assert.IsType<DailyQuestView>(run.Top);
            run.Do("tap ButtonClaimRewardClicked", "wait 5");

            Assert.Equal(done + 1, quests.GetCompletedQuestNumber());
            Assert.Equal(coins + quests.GetDailyQuestInfo(done).Coins, Coins(run));
        }
    }

    [Fact]
    public void J18_WinningLevel5CompletesItsMissionReadyToClaim()
    {
        using (var run = OnMap(4))
        {
            ClosePopups(run);
            var achievements = run.Get<AchievementsManager>();
            MissionDefinition completeLevel5 = achievements.GetMissionDefinition(0);
            run.Do("tap DotClicked Dot4", "wait 2");
            WinLevel(run);
            Assert.True(achievements.IsMissionCompleted(completeLevel5));
            Assert.Equal(1, achievements.GetTotalUnclaimedMissions());
        }
    }

    [Fact]
    public void J18_MissionsCountOnlyTheirEventAndAreClaimedOnce()
    {
        using (var run = OnMap(4))
        {
            var achievements = run.Get<AchievementsManager>();
            MissionDefinition completeLevel5 = achievements.GetMissionDefinition(0);
            SolveLevel(run, GameFlow.LevelType.Normal, MainProgressionManager.Instance.GetDatabase().GetLevel(3), 4);
            run.Get<GameEventManager>().Emit(GameEventType.Score, null, 99999);
            Assert.False(achievements.IsMissionCompleted(completeLevel5));
            Assert.Equal(0, achievements.GetTotalUnclaimedMissions());

            SolveLevel(run, GameFlow.LevelType.Normal, MainProgressionManager.Instance.GetDatabase().GetLevel(4), 5);
            run.Do("wait 1");
            Assert.IsType<AchievementsNotificationView>(run.Top);
            Assert.Equal(1, achievements.GetTotalUnclaimedMissions());

            achievements.ClaimMission(completeLevel5);
            achievements.ClaimMission(completeLevel5);
            Assert.Equal(0, achievements.GetTotalUnclaimedMissions());
            run.Restart();
            Assert.Equal(0, run.Get<AchievementsManager>().GetTotalUnclaimedMissions());
        }
    }

    [Fact]
    public void J19_JoiningAndWinningATournamentLevelPutsTheScoreOnTheLeaderboard()
    {
        using (var run = OnMap(9))
        {
            ClosePopups(run);
            run.Get<TournamentManager>().AddTicketsToUser(TournamentRank.Bronze, 1);
            run.Do("tap TournamentButtonClicked", "wait 3");
            Assert.IsType<TournamentSelectView>(run.Top);
            run.Do("tap JoinButtonClicked", "wait 4");
            Assert.True(run.Get<TournamentCloudManager>().TournamentJoined);
            // A first tournament, at Bronze: its tutorial runs over the map.
            Assert.IsType<TournamentTutorialMessage>(run.Top);
            run.Do("tap Dismissed", "tap Dismissed", "tap Dismissed", "tap Dismissed");
            Assert.IsType<TournamentViewButtons>(run.Top);

            run.Do("tap DotClicked TournamentDot0", "wait 2");
            WinLevel(run, 4321);
            // The level's start lists its own board with the player's score.
            Assert.Contains("nameLabel: 1. You", run.Do("tap DotClicked TournamentDot0", "wait 3", "screen"));
            var scores = run.Get<CloudClient>().Cloud.Server.TournamentScores;
            Assert.Contains(scores, s => System.Convert.ToInt32(s["score"]) == 4321);

            // The server outlives the game: after a restart the tournament and its score are still there.
            run.Restart();
            run.Do("tap StartGame", "wait 3");
            ClosePopups(run);
            run.Do("tap TournamentButtonClicked", "wait 3");
            Assert.IsType<TournamentViewButtons>(run.Top);
            Assert.True(run.Get<TournamentCloudManager>().TournamentJoined);
            Assert.Contains(run.Get<CloudClient>().Cloud.Server.TournamentScores, s => System.Convert.ToInt32(s["score"]) == 4321);

            // The last level of the tournament's database won: its score goes out and the tournament is completed.
            for (int dot = 1; dot < 3; dot++)
            {
                run.Do("tap DotClicked TournamentDot" + dot, "wait 2");
                WinLevel(run, 4321);
            }
            Assert.Equal(3, run.Get<CloudClient>().Cloud.Server.TournamentScores.Count);
            Assert.IsType<TournamentCompletedView>(run.Top);
        }
    }

    [Fact]
    public void J19_TournamentKeepsTheBestScoreAndSendsItAgainAfterAFailure()
    {
        using (var run = OnMap(9))
        {
            var tournament = run.Get<TournamentManager>();
            var cloud = run.Get<TournamentCloudManager>();
            RunToEnd(run, cloud.Join(TournamentCloudManager.Type.Bronze, null));
            Assert.True(cloud.TournamentJoined);

            tournament.LevelCompleted(0, 3000, 2);
            tournament.LevelCompleted(0, 1000, 1);
            Assert.Equal(3000, tournament.GetScoreForDot(0));
            Assert.Equal(2, tournament.GetStarsForDot(0));
            Assert.Equal(1, tournament.GetHighestUnlockedLevel());

            run.Get<CloudClient>().Cloud.FailRequests = true;
            RunToEnd(run, tournament.SubmitPersistedScore(null));
            Assert.Equal(3000, tournament.PersistedUnsubmittedScore.Score);

            run.Get<CloudClient>().Cloud.FailRequests = false;
            RunToEnd(run, tournament.SubmitPersistedScore(null));
            Assert.Null(tournament.PersistedUnsubmittedScore);
            Assert.Contains(run.Get<CloudClient>().Cloud.Server.TournamentScores, s => System.Convert.ToInt32(s["score"]) == 3000);
        }
    }

    [Fact]
    public void J20_WonMasteryLevelCountsTowardsTheReward()
    {
        using (var run = OnMap(3))
        {
            Assert.IsType<MasteryChallengeStartView>(run.Top);
            run.Do("tap BeginClicked", "wait 3", "tap DotClicked Dot0", "wait 2");
            WinLevel(run);
            Assert.IsType<MasteryChallengeLevelCompletedView>(run.Top);
            Assert.Equal(0, MasteryChallengeManager.Instance.GetFarthestCompletedLevel);
        }
    }

    [Fact]
    public void J20_MasteryChallengeDoneWhenItsLastLevelIsWonAndPaysItsReward()
    {
        using (var run = OnMap(3))
        {
            Assert.IsType<MasteryChallengeStartView>(run.Top);
            run.Do("tap BeginClicked", "wait 3");
            var mastery = MasteryChallengeManager.Instance;
            int last = mastery.GetActiveLevelsCount - 1;
            // What MasteryChallengeGameFlow tells the manager after a won level.
            mastery.LevelCompleted(mastery.GetMasteryChallengeDatabase.GetLevel(0));
            Assert.Equal(0, mastery.GetFarthestCompletedLevel);
            Assert.False(mastery.IsEventCompleted);
            mastery.LevelCompleted(mastery.GetMasteryChallengeDatabase.GetLevel(last));
            Assert.True(mastery.IsEventCompleted);

            int coins = Coins(run);
            UIViewManager.Instance.FadeAndSwitchView<MasteryChallengeBusyBeeMapView>();
            run.Do("wait 3");
            Assert.IsType<MasteryChallengeRewardView>(run.Top);
            Assert.Equal(coins + mastery.Config.RewardPackage.Items.Where(i => i.ItemId == "Coin").Sum(i => i.Amount), Coins(run));
        }
    }

    [Fact]
    public void J21_PlayedChallengeLevelIsSubmittedToTheServer()
    {
        using (var run = OnMap(9))
        {
            // Two popups a map opening: the challenge's offer comes on the third one, after the no-ads offer.
            run.Do("tap Dismiss", "wait 2", "tap ButtonNo", "wait 2", "escape", "wait 2", "tap StartGame", "wait 5", "tap Dismiss", "wait 2");
            run.Do("tap Dismiss", "wait 2", "escape", "wait 2", "tap StartGame", "wait 5", "tap Dismiss", "wait 2");
            Assert.Contains("titleLabel: Challenge", run.Do("screen"));
            run.Do("tap ButtonYes", "wait 5", "tap DotClicked Dot0", "wait 2");
            WinLevel(run);
            Assert.NotEmpty(run.Get<CloudClient>().Cloud.Server.ChallengeSubmissions);
        }
    }

    [Fact]
    public void J21_FailedChallengeSubmitIsOfferedAgainUntilItGoesThrough()
    {
        using (var run = OnMap(9))
        {
            var challenge = SocialChallengeManager.Instance;
            challenge.SetPersistedUnsubmittedLevelCompleted(2);
            var cloud = run.Get<CloudClient>().Cloud;
            cloud.FailingMethods.Add("challenge/submit");

            TransitionAnimation.TransitionToView<ChallengeMapView>();
            run.Do("wait 3");
            Assert.IsType<ChallengeSubmitLevelCompletedView>(run.Top);
            run.Do("tap RetryClicked", "wait 1");
            Assert.IsType<ChallengeSubmitLevelCompletedView>(run.Top);
            Assert.Equal(2, challenge.GetPersistedUnsubmittedLevelCompleted());

            cloud.FailingMethods.Clear();
            run.Do("tap RetryClicked", "wait 1");
            Assert.IsNotType<ChallengeSubmitLevelCompletedView>(run.Top);
            Assert.Equal(-1, challenge.GetPersistedUnsubmittedLevelCompleted());
            Assert.Single(cloud.Server.ChallengeSubmissions);
            // The map shows what went through: the first chest can be claimed, the last level is done.
            Assert.Contains("playerNumberStatus: Claim!", run.Do("screen"));
            Assert.Contains("eventTimer: Completed", run.Do("screen"));

            // The second chest needs another player: it shows its rewards, locked.
            run.Do("tap DotClicked Dot4", "wait 1");
            Assert.True(Assert.IsType<ChallengeChestView>(run.Top).pivotLocked.activeSelf);
            run.Do("tap Dismiss", "wait 1", "tap DotClicked Dot2", "wait 1", "tap ClaimReward", "wait 2");
            Assert.Contains("playerNumberStatus: Claimed!", run.Do("screen"));
        }
    }

    [Fact]
    public void J22_LastTreasureHuntLevelWonOpensTheChest()
    {
        using (var run = OnMap(9))
        {
            run.Do("tap Dismiss", "wait 2", "tap ButtonYes", "wait 3");
            Assert.IsType<TreasureHuntMapButtonView>(run.Top);
            for (int dot = 0; dot < 3; dot++)
            {
                run.Do("tap DotClicked Dot" + dot, "wait 2");
                WinLevel(run, 5000, dot < 2 ? "BackClicked" : "PlayNextClicked");
            }
            Assert.IsType<TreasureHuntRewardView>(run.Top);
        }
    }

    [Fact]
    public void J22_TreasureHuntMovesOnOnlyWithItsOwnLevelsAndItsChestPays()
    {
        using (var run = OnMap(9))
        {
            var hunt = FeatureManager.GetFeatureHandler<TreasureHuntManager>();
            var levels = run.Get<LevelDatabaseCollection>().GetLevelDatabase<TreasureHuntLevelDatabase>("TreasureHunt");
            SolveLevel(run, GameFlow.LevelType.Normal, levels.GetLevel(0), 1);
            Assert.Equal(-1, hunt.FarthestCompletedLevel);
            SolveLevel(run, GameFlow.LevelType.TreasureHunt, levels.GetLevel(0), 1);
            Assert.Equal(0, hunt.FarthestCompletedLevel);

            int coins = Coins(run);
            RunToEnd(run, hunt.ClaimReward());
            Assert.True(Coins(run) > coins);
        }
    }

    [Fact]
    public void J3_EachRunningEventIsEnteredAgainFromItsMapButtonAfterItsPopupAndARestart()
    {
        using (var run = OnMap(4))
        {
            // The one-time popups, dismissed over two visits: quests' unlock and ladder, the challenge's start, the hunt's "Later", the promotion.
            run.Do("tap OkClicked", "wait 2", "tap DismissClicked", "wait 8", "tap ButtonCloseClicked", "wait 2", "tap Dismiss", "wait 2");
            run.Do("escape", "wait 2", "tap StartGame", "wait 3", "tap ButtonNo", "wait 2", "tap Dismiss", "wait 2");
            run.Restart();
            run.Do("tap StartGame", "wait 3");
            ClosePopups(run);
            string map = run.Do("screen");
            foreach (string button in new[] { "treasureHuntTimeLeftLabel: 13 days", "titleLabel: Busy Bee Challenge", "dailyQuestButton: Daily Quests", "dailyQuestBadgeLabel: 1", "ButtonCookieCatsAd: Cookie Cats" })
                Assert.Contains(button, map);

            run.Do("tap TreasureHuntButtonClicked", "wait 3");
            Assert.IsType<TreasureHuntMapButtonView>(run.Top);
            run.Do("tap ExitButtonClicked", "wait 3");
            ClosePopups(run);
            run.Do("tap DailyQuestButtonClicked", "wait 3");
            Assert.IsType<DailyQuestView>(run.Top);
            run.Do("tap ButtonCloseClicked", "wait 2", "tap CrossPromotionButtonClicked", "wait 2");
            Assert.Contains("iconsLabel: CookieCats", run.Do("screen"));
            run.Do("tap CloseClicked", "wait 2");

            // Two challenge levels won: their dots are completed and the third is the one to play.
            var mastery = MasteryChallengeManager.Instance;
            mastery.LevelCompleted(mastery.GetMasteryChallengeDatabase.GetLevel(1));
            Assert.True(mastery.GetMasteryChallengeDatabase.GetLevel(1).IsCompleted);
            run.Do("tap OnClicked", "wait 3");
            Assert.IsType<MasteryChallengeMapButtonView>(run.Top);
            Assert.Contains("lvlNumber: 2\n  completedRoot: completed\n  lvlNumber: 3\n  enabledRoot: open\n", run.Do("screen"));
        }
    }

    [Fact]
    public void J23_LevelRushAndThemeHuntRewardsGrantTheirItemsOnce()
    {
        using (var run = OnMap(3))
        {
            ClosePopups(run);
            var db = MainProgressionManager.Instance.GetDatabase();
            var themeHunt = FeatureManager.GetFeatureHandler<VelviNia.PuzzleGame.ThemeHunt.ThemeHuntManagerBase>();
            for (int i = 3; i < 8; i++)
            {
                db.GetLevel(i).SaveResult(3, 1000);
                SolveLevel(run, GameFlow.LevelType.Normal, db.GetLevel(i), i + 1);
            }
            Assert.True(themeHunt.AllItemsCollected);

            int coins = Coins(run);
            int colorDestroyers = run.Get<BoostManager>().GetNumberOfBoosters(StartBoosterType.ColorDestroyer);
            var flow = new MapPopupManager.PopupFlow();
            LevelRushManager.Instance.TryShowPopup(-1, flow);
            themeHunt.TryShowPopup(-1, flow);
            Assert.Equal(3, flow.Count);
            foreach (IEnumerator popup in flow.Popups)
                FiberCtrl.Pool.Run(popup);
            run.Do("wait 1", "tap Claim", "wait 1", "tap Claim", "wait 1", "tap OnClaimClicked", "wait 1");
            var items = LevelRushManager.Instance.Config.LevelRushRewards.SelectMany(r => r.Items).Concat(themeHunt.Config.Rewards);
            Assert.Equal(coins + items.Where(i => i.ItemId == "Coin").Sum(i => i.Amount), Coins(run));
            Assert.Equal(colorDestroyers + items.Where(i => i.ItemId == "ColorDestroyer").Sum(i => i.Amount), run.Get<BoostManager>().GetNumberOfBoosters(StartBoosterType.ColorDestroyer));

            var again = new MapPopupManager.PopupFlow();
            LevelRushManager.Instance.TryShowPopup(-1, again);
            themeHunt.TryShowPopup(-1, again);
            Assert.Equal(0, again.Count);

            // The hunt's time runs out: the next map shows its end once.
            themeHunt.GetActivatedFeature().FeatureData.EndDate = System.DateTime.UtcNow.AddDays(-1);
            run.Do("wait 10", "tap ExitButtonClicked", "wait 5");
            Assert.Contains("messageLabel: The hunt is over: you found every item!", run.Do("screen"));
            Assert.Equal("caught_all", run.Top.GetComponentInChildren<SkeletonAnimation>().AnimationName);
            Assert.False(themeHunt.HasActiveFeature());
        }
    }

    [Fact]
    public void J24_ConfiguredPromotionShowsOnTheMap()
    {
        using (var run = OnMap(9))
        {
            // The session's first popups fill the map's popups for this visit; the promotion comes after a level.
            ClosePopups(run);
            run.Do("tap DotClicked Dot9", "wait 2");
            WinLevel(run);
            for (int i = 0; i < 5 && !(run.Top is CookieCatsAdView); i++)
                run.Do("tap Claim", "tap OkClicked", "tap DismissClicked", "wait 1");
            Assert.IsType<CookieCatsAdView>(run.Top);
            run.Do("tap VisitStore", "wait 2");
            Assert.Contains("cookiecats", UnityEngine.Application.LastOpenedURL);
        }
    }

    [Fact]
    public void J24_OutOfLivesThePromotionFollowsTheLivesOffer()
    {
        using (var run = AtTitle(5))
        {
            run.Get<UserSettingsManager>().Lives = 0;
            run.Do("tap StartGame", "wait 3");
            ClosePopups(run);
            run.Do("tap DotClicked Dot5", "wait 2");
            Assert.IsType<NoMoreLivesView>(run.Top);
            run.Do("tap CloseClicked", "wait 2");
            Assert.IsType<CookieCatsAdView>(run.Top);
        }
    }

    [Fact]
    public void J25_FacebookConnectIsRefusedAndTheGameGoesOn()
    {
        using (var run = AtTitle(3))
        {
            run.Do("tap ConnectButtonClicked", "wait 3");
            Assert.False(run.Get<FacebookClient>().IsSessionValid);
            Assert.IsType<IntroView>(run.Top);
            run.Do("tap StartGame", "wait 3");
            Assert.NotNull(UIViewManager.Instance.FindView<MapView>());
            ClosePopups(run);
            run.Do("tap DotClicked Dot3", "wait 2");
            Assert.Contains("tapped LevelScoreList", run.Do("tap FacebookPlayWithFriendsClicked", "wait 3"));
            Assert.True(run.Top.GetComponentInChildren<LevelScoreList>().playWithFriendsPivot.activeSelf);
            run.Do("tap StartClicked", "wait 5");
            Assert.Equal(3, run.Get<LevelSession>().LevelId);
        }
    }

    [Fact]
    public void J17_QuestLadderPaysOncePerDayAndSkippingCostsCoins()
    {
        using (var run = OnMap(4))
        {
            run.Do("tap OkClicked", "wait 2", "tap DismissClicked", "wait 8");
            var quests = run.Get<DailyQuestManager>();
            int done = quests.GetCompletedQuestNumber();
            int coins = Coins(run);

            SolveLevel(run, GameFlow.LevelType.DailyQuest, quests.GetCurrentDailyQuestLevel(), done + 1);
            Assert.True(quests.HasPendingReward());
            Assert.True(quests.HasQuestBeenCompletedToday());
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
            SolveLevel(run, GameFlow.LevelType.DailyQuest, quests.GetCurrentDailyQuestLevel(), done + 2);
            run.Do("tap ButtonClaimRewardClicked", "wait 8", "tap ButtonClaimRewardClicked", "wait 8");
            Assert.False(quests.HasPendingReward());
            Assert.Equal(done + 2, quests.GetCompletedQuestNumber());
            Assert.Equal(coins + quests.GetDailyQuestInfo(done + 1).Coins, Coins(run));
        }
    }
}
