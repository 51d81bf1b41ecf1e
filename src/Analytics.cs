/*
 * Turns gameplay, economy, feature and error moments into analytics records. Most public Log
 * methods build one of the nested event objects and pass it to SynetroAnalytics.Instance.LogEvent,
 * and some also send Adjust events, OneSignal tags or a Facebook app event. The nested events fill
 * their parameters in their constructors, mostly by reading live state from ManagerRepository,
 * MainProgressionManager and FeatureManager handlers, so each record reflects game state at the
 * moment of the call. Shared fields come from a base-class chain: BasicContextEvent adds session
 * context, BasicLevelEvent adds level data and LevelEndEvent adds end-of-level move and booster
 * counts. The constructor hands Adjust tokens and the current analytics config to the base class,
 * then keeps the SDK config in step when configuration changes.
 */
using com.adjust.sdk;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using SynetroAnalytics;
using VelviNia.DailyQuests;
using VelviNia.DailyQuests.Scripts.Managers;
using VelviNia.Foundation;
using VelviNia.FeatureManager;
using VelviNia.FeatureManager.DataClasses;
using VelviNia.PuzzleGame.MainLevels;
using VelviNia.Tournaments;
using VelviNia.Tournaments.DataClasses;
using VelviNia.Tournaments.Scripts.Managers;
using UnityEngine;
using Synetro;

public class Analytics : AnalyticsBase
{
    /// <summary>
    /// Recasts the base-class singleton with an as cast, which yields null when no instance exists
    /// or the registered instance is not an Analytics, so callers get null rather than an
    /// exception.
    /// </summary>
    public new static Analytics Instance { get { return AnalyticsBase.Instance as Analytics; } }

    public const string EVENT_TIMESTAMP_FORMAT = "yyyy-MM-dd HH:mm:ss.fff"; // Adds milliseconds, to have more useful timestamps for events.

    /// <summary>
    /// Passes the Adjust tokens and the current SynetroAnalytics config to the base class; the
    /// config is read once here, and the subscription below supplies later versions.
    /// </summary>
    public Analytics(CloudClient cloudClient, ConfigurationManager configManager) :
        base(cloudClient,
             new AdjustSettings()
             {
                 appToken = Constants.ADJUST_IO_APP_TOKEN,
                 userRegisteredToken = Constants.ADJUST_IO_USER_REGISTERED_EVENT_TOKEN,
                 userCheatedToken = Constants.ADJUST_IO_USER_CHEATED_EVENT_TOKEN,
                 iapToken = Constants.ADJUST_IO_IAP_EVENT_TOKEN,
                 userIsPayingToken = Constants.ADJUST_IO_USER_IS_PAYING_EVENT_TOKEN
             },
             Constants.SYNETRO_ANALYTICS_APP_ID,
             configManager.GetConfig<SynetroAnalytics.Config>()
            )
    {
        // On each configuration update the SynetroAnalytics config is read again and pushed to the
        // SDK singleton, so config changes after startup take effect without rebuilding this
        // object.
        configManager.ConfigurationUpdated += () => SynetroAnalytics.Instance.ConfigurationUpdated(configManager.GetConfig<SynetroAnalytics.Config>());
    }

    /// <summary>
    /// The invite count is carried in the event's DebugInt1 parameter; the attempted and succeeded
    /// variants have the same shape and differ only in event name.
    /// </summary>
    public void LogFriendRequestAttempted(int numberOfFriendsInvited)
    {
        SynetroAnalytics.Instance.LogEvent(new FacebookInviteAttemptedEvent(numberOfFriendsInvited));
    }

    public void LogFriendRequestSucceeded(int numberOfFriendsInvited)
    {
        SynetroAnalytics.Instance.LogEvent(new FacebookInviteSucceededEvent(numberOfFriendsInvited));
    }

    /// <summary>
    /// Only booster types present as keys in boosterList are recorded, and coins only when
    /// positive; see RestoredUserItemsEvent.
    /// </summary>
    public void LogRestoredUserItems(Dictionary<StartBoosterType, int> boosterList, int coins) 
    {
        SynetroAnalytics.Instance.LogEvent(new RestoredUserItemsEvent(boosterList, coins));
    }

    /// <summary>
    /// True only when the session is neither a gate level, a daily quest nor a tournament level;
    /// both manager flags are read live from ManagerRepository on each call.
    /// </summary>
    bool IsNormalLevel(LevelSession session)
    {
        return !session.IsGateLevel &&
               !ManagerRepository.Get<DailyQuestManager>().PlayingDailyQuest &&
               !ManagerRepository.Get<TournamentManager>().PlayingTournamentLevel;
    }

    /// <summary>
    /// The event reads the LevelSession currently held by ManagerRepository, and BasicMissionEvent
    /// uses levelType to pick which id offsets and tournament fields apply.
    /// </summary>
    public void LogLevelCompletedBeforeAftermath(int levelId, int score, GameFlow.LevelType levelType)
    {
        SynetroAnalytics.Instance.LogEvent(new MissionCompletedBeforeAftermathEvent(score, ManagerRepository.Get<LevelSession>(), levelType));
    }

    /// <summary>
    /// Failed and abandoned events share all their fields through LevelEndEvent; only the event
    /// name differs.
    /// </summary>
    public void LogLevelFailed(LevelSession session)
    {
        SynetroAnalytics.Instance.LogEvent(new LevelFailedEvent(session));
    }

    public void LogLevelAbandoned(LevelSession session)
    {
        SynetroAnalytics.Instance.LogEvent(new LevelAbandonedEvent(session));
    }

    /// <summary>
    /// Sets a OneSignal user tag as well as logging the analytics event; a later call sets the same
    /// tag key again, so the tag holds the most recently reported gate id.
    /// </summary>
    public void LogReachedGate(int gateId)
    {
        OneSignal.SendTag("gateReached", gateId.ToString());
        SynetroAnalytics.Instance.LogEvent(new GateReachedEvent(gateId));
    }

    /// <summary>
    /// Only tags OneSignal; no analytics event is logged for activation.
    /// </summary>
    public void LogActivatedGate(int gateId)
    {
        OneSignal.SendTag("gateActivated", gateId.ToString());
    }

    /// <summary>
    /// Tags OneSignal with the string form of the session's next level proxy, not the level that
    /// was just played.
    /// </summary>
    public void LogReachedLevel(LevelSession session)
    {
        OneSignal.SendTag("levelReached", session.LevelProxy.NextLevel.ToString());
    }

    /// <summary>
    /// Passing firstComplete as true makes LevelCompletedEvent also record the reached level number
    /// and filename.
    /// </summary>
    public void LogLevelFirstCompleted(LevelSession session)
    {
        SynetroAnalytics.Instance.LogEvent(new LevelCompletedEvent(session, true));
    }

    public void LogLevelSessionCreated(LevelSession.SessionID sessionId)
    {
        SynetroAnalytics.Instance.LogEvent(new LevelSessionCreated(sessionId));
    }

    /// <summary>
    /// Every start, replays and side levels included, also sends the Adjust level-started token.
    /// </summary>
    public void LogLevelStarted(LevelSession session)
    {
        SynetroAnalytics.Instance.LogEvent(new LevelStartedEvent(session));
        Adjust.trackEvent(new AdjustEvent(Constants.ADJUST_IO_LEVEL_STARTED_EVENT_TOKEN));
    }

    /// <summary>
    /// Logs the completion, reports a Facebook level-achieved app event with the level's main-map
    /// human number, then sends at most one Adjust milestone token.
    /// </summary>
    public void LogLevelCompleted(LevelSession session)
    {
        SynetroAnalytics.Instance.LogEvent(new LevelCompletedEvent(session));
        // Looks up the main-map database by its MapIdentifier on every call.
        MainLevelDatabase mld = ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>((MapIdentifier)"Main");
        // Human number of the completed level within the main database, used both as fb_level and
        // as the milestone switch value.
        int levelId = mld.GetHumanNumber(session.LevelProxy);
        // Read here, before any milestone check, so the comparison below uses the farthest
        // completed level as it stands when this method runs.
        int farthestLevel = MainProgressionManager.Instance.GetFarthestCompletedLevelHumanNumber();
        //fb.com/analytics/level_achieved
        var parameters = new Dictionary<string, object>();
        parameters["fb_level"] = levelId;
        // Sent on every completion, replays and side levels included, because it sits outside the
        // normal-level check.
        FB.LogAppEvent(
            "fb_mobile_level_achieved",
            parameters: parameters
        );

        // Milestones fire only for new progress on normal main-map levels. For example, completing
        // human level 10 with a farthest completed level of 9 sends the level-10 token, while
        // replaying it with a farthest level of 12 sends nothing.
        if (IsNormalLevel(session) && levelId > farthestLevel)
        {
            // Only human numbers 3, 5, 7, 10, 20, 30 and 40 have tokens; any other number falls
            // through without an Adjust call.
            switch (levelId)
            {
                case 3:
                    Adjust.trackEvent(new AdjustEvent(Constants.ADJUST_IO_LEVEL_3_COMPLETED_EVENT_TOKEN));
                    break;
                case 5:
                    Adjust.trackEvent(new AdjustEvent(Constants.ADJUST_IO_LEVEL_5_COMPLETED_EVENT_TOKEN));
                    break;
                case 7:
                    Adjust.trackEvent(new AdjustEvent(Constants.ADJUST_IO_LEVEL_7_COMPLETED_EVENT_TOKEN));
                    break;
                case 10:
                    Adjust.trackEvent(new AdjustEvent(Constants.ADJUST_IO_LEVEL_10_COMPLETED_EVENT_TOKEN));
                    break;
                case 20:
                    Adjust.trackEvent(new AdjustEvent(Constants.ADJUST_IO_LEVEL_20_COMPLETED_EVENT_TOKEN));
                    break;
                case 30:
                    Adjust.trackEvent(new AdjustEvent(Constants.ADJUST_IO_LEVEL_30_COMPLETED_EVENT_TOKEN));
                    break;
                case 40:
                    Adjust.trackEvent(new AdjustEvent(Constants.ADJUST_IO_LEVEL_40_COMPLETED_EVENT_TOKEN));
                    break;
            }
        }
    }
    public void LogUnlockedGate(int gateId, int numKeys, int numQuests)
    {
        // Counted as a purchase when both keys and quests are under 3. For example, 1 key and 2
        // quests gives 1 (true), while 3 keys and 0 quests gives 0 (false).
        int gateUnlockedByPurchase = (numKeys < 3 && numQuests < 3) ? 1 : 0;

        // GateUnlockedEvent takes quests before keys, the reverse of this method's parameter
        // order.
        SynetroAnalytics.Instance.LogEvent(new GateUnlockedEvent(gateId, numQuests, numKeys, Convert.ToBoolean(gateUnlockedByPurchase)));

        // Only gate id 0 sends the Adjust gate-unlocked token; other gates log the analytics event
        // alone.
        if (gateId == 0)
        {
            Adjust.trackEvent(new AdjustEvent(Constants.ADJUST_IO_GATE_1_UNLOCKED_EVENT_TOKEN));
        }
    }

    /// <summary>
    /// The rank is logged by its enum name, and the rewards string goes into the event's
    /// DebugString1 parameter.
    /// </summary>
    public void LogTournamentCompleted(TournamentRank rank, int placement, string rewards)
    {
        SynetroAnalytics.Instance.LogEvent(new TournamentCompletedEvent(rank, placement, rewards));
    }

    /// <summary>
    /// Challenge ids come from the persisted challenge entry, because ChallengeChestOpenedEvent
    /// passes no ids to its base.
    /// </summary>
    public void LogChallengeChestOpened(int rank)
    {
        SynetroAnalytics.Instance.LogEvent(new ChallengeChestOpenedEvent(rank));
    }

    public void LogNotificationRewardReceived(string rewards)
    {
        SynetroAnalytics.Instance.LogEvent(new NotificationRewardReceivedEvent(rewards));
    }

    /// <summary>
    /// The event also records the player's current coin total and, when coinShopDataForAnalytics
    /// carries a non-negative level id, mission and feature context; see
    /// BasicCoinsStateChangedEvent.
    /// </summary>
    public void LogCoinsReceived(CoinShopDataForAnalytics coinShopDataForAnalytics, int amount, string product)
    {
        SynetroAnalytics.Instance.LogEvent(new CoinsReceivedEvent(coinShopDataForAnalytics, amount, product));
    }

    /// <summary>
    /// Each spend also sends the same Adjust coins-used token, whatever the amount or product.
    /// </summary>
    public void LogCoinsUsed(CoinShopDataForAnalytics coinShopDataForAnalytics, int amount, string product)
    {
        SynetroAnalytics.Instance.LogEvent(new CoinsUsedEvent(coinShopDataForAnalytics, amount, product));
        Adjust.trackEvent(new AdjustEvent(Constants.ADJUST_IO_COINS_USED_EVENT_TOKEN));
    }

    /// <summary>
    /// Old and new amounts are stored as strings in the event, not as integers.
    /// </summary>
    public void LogCoinsModified(int oldAmount, int newAmount, string causeTag)
    {
        SynetroAnalytics.Instance.LogEvent(new DebugCoinsModifiedEvent(oldAmount, newAmount, causeTag));
    }

    public void LogUserWatchedExtraMovesFreeBee()
    {
        SynetroAnalytics.Instance.LogEvent(new UserWatchedExtraMovesFreeBeeEvent());
    }

    public void LogMapSegmentDoneDownloading(string bundleId, bool success)
    {
        SynetroAnalytics.Instance.LogEvent(new MapSegmentDoneDownloadingEvent(bundleId, success));
    }

    public void LogAnnouncementAcceptClicked(string viewName)
    {
        SynetroAnalytics.Instance.LogEvent(new AnnouncementAcceptClickedEvent(viewName));
    }

    public void LogLevelResultViewCameraShakeError(string wrongView)
    {
        SynetroAnalytics.Instance.LogEvent(new DebugLevelResultViewCameraShakeErrorEvent(wrongView));
    }

    float TotalRuns { get { return ManagerRepository.Get<UserSettingsManager>().SessionsPlayed; } }
    UserSettingsManager Settings { get { return ManagerRepository.Get<UserSettingsManager>(); } }

    public void LogThemeHuntItemCollected(string huntId, int huntTotalItems, int huntItemId)
    {
        SynetroAnalytics.Instance.LogEvent(new ThemeHuntItemCollectedEvent(huntId, huntTotalItems, huntItemId));
    }

    /// <summary>
    /// Item amounts are spread into per-item parameters by ItemsRecieved; item ids it does not
    /// recognise are dropped.
    /// </summary>
    public void LogItemsRecieved(List<ItemAmount> items, string featureType, string featureID, string rewardID, LevelSession session)
    {
        SynetroAnalytics.Instance.LogEvent(new ItemsRecieved(items, featureType, featureID, rewardID, session));
    }

    /// <summary>
    /// e must be non-null, because the event reads its ToString and StackTrace.
    /// </summary>
    public void LogFeatureUpgradeException(Exception e, int fromVersion, int toVersion)
    {
        SynetroAnalytics.Instance.LogEvent(new ErrorReportingFeatureUpgradeExceptionEvent(e, fromVersion, toVersion));
    }

    public void LogFeatureUpgradeVersionError(int fromVersion, int toVersion, int resultVersion, int targetVersion)
    {
        SynetroAnalytics.Instance.LogEvent(new ErrorReportingFeatureUpgradeVersionEvent(fromVersion, toVersion, resultVersion, targetVersion));
    }

    public void LogUserConsented(string viewName, int age)
    {
        SynetroAnalytics.Instance.LogEvent(new UserConsentedEvent(viewName, age));
    }

    /// <summary>
    /// Orientation is sampled from Screen when the event is built, so it reflects the screen size
    /// at the time of the call.
    /// </summary>
    public void LogDebugScreenOrientation()
    {
        SynetroAnalytics.Instance.LogEvent(new DebugScreenOrientationEvent());
    }

    /// <summary>
    /// Records restored boosters and coins. Each parameter is assigned only when its source is
    /// present, so absent booster types and zero or negative coins leave the matching OptionalParam
    /// unassigned.
    /// </summary>
    [Event("restoredUserItems")]
    protected class RestoredUserItemsEvent : BasicEvent
    {
        public RestoredUserItemsEvent(Dictionary<StartBoosterType, int> boosterList, int coins)
        {
            // ContainsKey guards each indexer read, which would throw KeyNotFoundException for a
            // missing type; boosterList itself must be non-null.
            if (boosterList.ContainsKey(StartBoosterType.PowerPieces))
            {
                BoosterPowerPieces = boosterList[StartBoosterType.PowerPieces];
            }
            if (boosterList.ContainsKey(StartBoosterType.PiecePainter))
            {
                BoosterPiecePainter = boosterList[StartBoosterType.PiecePainter];
            }
            if (boosterList.ContainsKey(StartBoosterType.ColorDestroyer))
            {
                BoosterColorDestroyer = boosterList[StartBoosterType.ColorDestroyer];
            }
            if (boosterList.ContainsKey(StartBoosterType.ExtraMoves))
            {
                BoosterExtraMoves = boosterList[StartBoosterType.ExtraMoves];
            }
            if (boosterList.ContainsKey(StartBoosterType.RadiusDestroyer))
            {
                BoosterRadiusDestroyer = boosterList[StartBoosterType.RadiusDestroyer];
            }
            // A coins value of 0 is handled the same as no coins at all.
            if (coins > 0)
            {
                AmountReceived = coins;
            }
        }

        OptionalParam<int> BoosterPowerPieces { get; set; }
        OptionalParam<int> BoosterPiecePainter { get; set; }
        OptionalParam<int> BoosterColorDestroyer { get; set; }
        OptionalParam<int> BoosterExtraMoves { get; set; }
        OptionalParam<int> BoosterRadiusDestroyer { get; set; }
        OptionalParam<int> AmountReceived { get; set; }
    }

    /// <summary>
    /// Base class for session-aware events. With a null session every context field becomes an
    /// empty string; otherwise it fills in the level descriptor, session id and comma-joined
    /// feature ids and types.
    /// </summary>
    protected class BasicContextEvent : BasicEvent
    {
        protected BasicContextEvent(LevelSession session)
        {
            // The descriptor is built from the session's own LevelType.
            Context = session != null ? session.LevelProxy.GetAnalyticsDescriptor(session.LevelType) : string.Empty;
            // Checked separately because a session may exist without a SessionId; both cases log
            // an empty string.
            LevelSessionId = session != null && session.SessionId != null ? session.SessionId.Id : string.Empty;
            // When session is non-null, FeaturesRelatedToSession must also be non-null, since the
            // helpers iterate it directly; an empty list yields an empty string.
            PlayedFeatureInstanceId = session != null ? GetCommaSeparatedFeatureInstanceIds(session.FeaturesRelatedToSession) : string.Empty;
            PlayedFeatureTypes = session != null ? GetCommaSeparatedFeatureInstanceTypes(session.FeaturesRelatedToSession) : string.Empty;
        }

        OptionalParam<string> Context { get; set; }
        OptionalParam<string> LevelSessionId { get; set; }
        OptionalParam<string> PlayedFeatureInstanceId { get; set; }
        OptionalParam<string> PlayedFeatureTypes { get; set; }

        /// <summary>
        /// Builds a comma-joined context list. With related features, it lists their types followed
        /// by the main level database contexts; without them, it lists the level proxy's own
        /// database contexts. Returns an empty string for no session or an invalid proxy.
        /// </summary>
        string GetContexts(LevelSession session)
        {
            if (session == null || !session.LevelProxy.IsValid)
            {
                return string.Empty;
            }
            
            List<string> contexts = new List<string>();
            if (session.FeaturesRelatedToSession != null && session.FeaturesRelatedToSession.Count > 0)
            {
                foreach (var feat in session.FeaturesRelatedToSession)
                {
                    contexts.Add(feat.FeatureData.Type);
                }

                contexts.AddRange(session.LevelProxy.GetMainLevelDatabaseContexts());
            }
            else
            {
                contexts.AddRange(session.LevelProxy.GetDatabaseContexts());
            }
            return String.Join(",", contexts.ToArray());
        }

        /// <summary>
        /// Joins feature ids in list order with commas and no spaces, so ids a and b give a,b;
        /// duplicates are kept.
        /// </summary>
        string GetCommaSeparatedFeatureInstanceIds(List<ActivatedFeatureInstanceData> featureInstanceData)
        {
            List<string> ids = new List<string>();
            foreach (var feat in featureInstanceData)
            {
                ids.Add(feat.FeatureData.Id);
            }

            return String.Join(",", ids.ToArray());
        }

        /// <summary>
        /// Same join as the id helper but over feature types, so two features of the same type
        /// produce that type twice.
        /// </summary>
        string GetCommaSeparatedFeatureInstanceTypes(List<ActivatedFeatureInstanceData> featureInstanceData)
        {
            List<string> ids = new List<string>();
            foreach (var feat in featureInstanceData)
            {
                ids.Add(feat.FeatureData.Type);
            }

            return String.Join(",", ids.ToArray());
        }
    }

    /// <summary>
    /// Adds level identity and progress fields. session must be non-null, since both this
    /// constructor and its base dereference it.
    /// </summary>
    protected class BasicLevelEvent : BasicContextEvent
    {
        protected BasicLevelEvent(LevelSession session) : base(session)
        {
            LevelProxy levelProxy = session.LevelProxy;
            // Level database fields are filled only for a valid proxy. Otherwise those
            // OptionalParams stay unassigned, while the goal, tutorial and type fields below are
            // still set.
            if (levelProxy.IsValid)
            {
                LevelAnalyticsData info = LevelAnalyticsData.Create(levelProxy);
                AssetBundleName = info.databaseAssetBundleName;
                AssetBundleUrl = info.databaseAssetBundleUrl;
                GateNumber = GetGateNumber(levelProxy);
                IsHard = info.isHard;
                // Null when the level collection has no asset bundle.
                LevelCollection = levelProxy.LevelCollection.AssetBundle != null ? levelProxy.LevelCollection.AssetBundle.name : null;
                LevelDatabaseHash = info.levelDatabaseHash;
                LevelDatabaseName = info.levelDatabaseName;
                LevelDatabaseRevision = info.levelDatabaseRevision;
                LevelFilename = info.levelFilename;
                LevelHash = info.levelHash;
                LevelNumber = info.levelNumber;
            }

            // session.Level may be null here; the two fields that read it guard for that case.
            Level level = session.Level;

            // The goal amount is read from the session even when the proxy is invalid.
            LevelGoalPiecesTotal = session.GoalAmount;
            // A level counts as a tutorial when it has at least one tutorial step; a null level or
            // a null step list counts as not a tutorial.
            IsTutorial = level != null && level.tutorialSteps != null && level.tutorialSteps.Count > 0;
            // Empty string when no Level is loaded.
            LevelType = level != null ? level.goalType.ToString() : string.Empty;
            // Human number of the highest level available on the main map, looked up through the
            // progression manager's database and independent of the level being played.
            AvailableMainMapLevels = MainLevelDatabaseUtility.GetHumanNumberFromLevelProxy(MainProgressionManager.Instance.GetDatabase().GetLevel(MainProgressionManager.Instance.MaxAvailableLevel));
        }

        OptionalParam<string> AssetBundleName { get; set; }
        OptionalParam<string> AssetBundleUrl { get; set; }
        RequiredParam<int> AvailableMainMapLevels { get; set; }
        OptionalParam<int> GateNumber { get; set; }
        OptionalParam<bool> IsHard { get; set; }
        RequiredParam<bool> IsTutorial { get; set; }
        OptionalParam<string> LevelCollection { get; set; }
        OptionalParam<string> LevelDatabaseHash { get; set; }
        OptionalParam<string> LevelDatabaseName { get; set; }
        OptionalParam<int> LevelDatabaseRevision { get; set; }
        RequiredParam<string> LevelFilename { get; set; }
        OptionalParam<string> LevelHash { get; set; }
        OptionalParam<int> LevelNumber { get; set; }
        RequiredParam<string> LevelType { get; set; }
        RequiredParam<int> LevelGoalPiecesTotal { get; set; }

        /// <summary>
        /// Returns a 1-based gate number, or 0 when the level is not part of a gate; gateIndex 0
        /// gives 1. When the level's own metadata is not GateMetaData, the parent proxy's metadata
        /// is checked, and if that is not a gate either the result is 0.
        /// </summary>
        int GetGateNumber(LevelProxy levelProxy)
        {
            // LevelMetaData is null-checked before IsGate is called.
            bool isGate = levelProxy.LevelMetaData != null && levelProxy.IsGate();
            if (!isGate)
            {
                return 0;
            }
            else if (levelProxy.LevelMetaData is GateMetaData)
            {
                return (levelProxy.LevelMetaData as GateMetaData).gateIndex + 1;
            }
            else
            {
                LevelProxy parentProxy = levelProxy.CreateParentProxy();
                if (parentProxy.LevelMetaData is GateMetaData)
                {
                    return (parentProxy.LevelMetaData as GateMetaData).gateIndex + 1;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Adds end-of-level move, booster and freebie counts; completed, failed and abandoned events
    /// all inherit it, so all three report the same fields.
    /// </summary>
    protected class LevelEndEvent : BasicLevelEvent
    {
        protected LevelEndEvent(LevelSession session) : base(session)
        {
            // Regular and special continues are summed, so one of each logs 2.
            ContinuesUsed = session.continuesUsed + session.continuesSpecialUsed;
            IngameBoostersUsed = session.InGameBoostersUsed;
            FreebiePaid = session.PaidForFreeGoodie;
            // Null unless the freebie was paid for or at least one freebie video was watched; in
            // either case it holds the name of the last free boost type.
            FreebieType = session.PaidForFreeGoodie || session.FreeBeeVideosWatched > 0 ? session.LastFreeBoostType.ToString() : null;
            FreebieVideoWatched = session.FreeBeeVideosWatched > 0;
            LevelGoalPiecesCollected = session.GoalProgress;
            // Seconds played as reported by the session at the moment the event is built.
            LevelSecondsPlayed = session.GetSecondsPlayed();
            // Number of times the Continue booster was used, multiplied by the moves-per-continue
            // constant; two uses log twice that constant.
            MovesAddedByContinue = session.GetTimesBoosterWasUsed(StartBoosterType.Continue) * GameConstants.NUM_MOVES_IN_CONTINUE;
            // 1 when the last free boost was ExtraMoves and 0 otherwise, regardless of how many
            // moves that boost grants.
            MovesAddedByFreebie = session.LastFreeBoostType == StartBoosterType.ExtraMoves ? 1 : 0;
            // Always logged as 0.
            MovesAddedByGamePiece = 0;
            MovesAddedByInGameBooster = session.InGameBoostersExtraMovesAdded;
            // Each ExtraMoves entry in StartingBoosters counts once, so two entries log twice
            // NUM_MOVES_IN_EXTRA_MOVES_BOOSTER.
            MovesAddedByPreGameBooster = CountEntriesOfEnumType(session.StartingBoosters, StartBoosterType.ExtraMoves) * GameConstants.NUM_MOVES_IN_EXTRA_MOVES_BOOSTER;
            MovesLeft = session.MovesLeft;
            MovesUsed = session.MovesUsed;
            PresentsCollected = session.PresentsCollectedInSession;
            // Counts list entries, so a booster type chosen twice counts twice.
            PregameBoostersUsed = session.StartingBoosters.Count;
        }

        OptionalParam<int> ContinuesUsed { get; set; }
        OptionalParam<int> IngameBoostersUsed { get; set; }
        OptionalParam<bool> FreebiePaid { get; set; }
        OptionalParam<string> FreebieType { get; set; }
        OptionalParam<bool> FreebieVideoWatched { get; set; }
        RequiredParam<int> LevelGoalPiecesCollected { get; set; }
        OptionalParam<int> LevelSecondsPlayed { get; set; }
        OptionalParam<int> MovesAddedByContinue { get; set; }
        OptionalParam<int> MovesAddedByFreebie { get; set; }
        OptionalParam<int> MovesAddedByGamePiece { get; set; }
        OptionalParam<int> MovesAddedByInGameBooster { get; set; }
        OptionalParam<int> MovesAddedByPreGameBooster { get; set; }
        OptionalParam<int> MovesLeft { get; set; }
        OptionalParam<int> MovesUsed { get; set; }
        OptionalParam<int> PresentsCollected { get; set; }
        OptionalParam<int> PregameBoostersUsed { get; set; }

        /// <summary>
        /// Linear count of the list entries equal to type; list must be non-null, and an empty list
        /// returns 0.
        /// </summary>
        int CountEntriesOfEnumType(List<StartBoosterType> list, StartBoosterType type)
        {
            int count = 0;
            foreach (StartBoosterType item in list)
            {
                if (item == type)
                {
                    ++count;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Carries only the id string taken from the SessionID, with no level fields.
    /// </summary>
    [Event("levelSessionCreated")]
    protected class LevelSessionCreated : BasicEvent
    {
        public LevelSessionCreated(LevelSession.SessionID levelSessionId)
        {
            LevelSessionId = levelSessionId.Id;
        }
        RequiredParam<string> LevelSessionId { get; set; }
    }
    /// <summary>
    /// Has the same level fields as BasicLevelEvent plus the number of starting booster entries,
    /// with duplicates counted.
    /// </summary>
    [Event("levelStarted")]
    protected class LevelStartedEvent : BasicLevelEvent
    {
        public LevelStartedEvent(LevelSession session) : base(session)
        {
            PreGameBoostersUsed = session.StartingBoosters.Count;
        }
        OptionalParam<int> PreGameBoostersUsed { get; set; }
    }
    /// <summary>
    /// When firstComplete is set, it also records where the player now stands: for a gate level,
    /// the farthest unlocked main-map level; otherwise, the level after the one completed.
    /// </summary>
    [Event("levelCompleted")]
    protected class LevelCompletedEvent : LevelEndEvent
    {
        public LevelCompletedEvent(LevelSession session, bool firstComplete = false) : base(session)
        {
            FirstComplete = firstComplete;
            LevelPoints = session.Points;
            LevelStars = session.StarsAchieved;

            if (firstComplete)
            {
                LevelProxy reachedLevelProxy = session.IsGateLevel ? MainProgressionManager.Instance.GetFarthestUnlockedLevelProxy() : session.LevelProxy.NextLevel;
                // The human number is looked up in the reached proxy's own root database.
                ReachedLevelNumber = reachedLevelProxy.RootDatabase.GetHumanNumber(reachedLevelProxy);
                ReachedLevelFilename = reachedLevelProxy.LevelAssetName;
            }
        }

        RequiredParam<bool> FirstComplete { get; set; }
        RequiredParam<int> LevelPoints { get; set; }
        RequiredParam<int> LevelStars { get; set; }
        OptionalParam<int> ReachedLevelNumber { get; set; }
        OptionalParam<string> ReachedLevelFilename { get; set; }
    }
    [Event("levelFailed")]
    protected class LevelFailedEvent : LevelEndEvent
    {
        public LevelFailedEvent(LevelSession session) : base(session) { }
    }
    [Event("levelAbandoned")]
    protected class LevelAbandonedEvent : LevelEndEvent
    {
        public LevelAbandonedEvent(LevelSession session) : base(session) { }
    }
    /// <summary>
    /// The gate star total and the main level database filename are read at construction, so they
    /// describe the state when LogReachedGate runs.
    /// </summary>
    [Event("gateReached")]
    protected class GateReachedEvent : BasicEvent
    {
        public GateReachedEvent(int gateId)
        {
            GateID = gateId;
            GateStars = MainProgressionManager.Instance.GetTotalEarnedStars();
            LevelDatabaseVersion = ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>((MapIdentifier)"Main").AssetBundleFilename;
        }

        OptionalParam<int> GateID { get; set; }
        OptionalParam<int> GateStars { get; set; }
        OptionalParam<string> LevelDatabaseVersion { get; set; }
    }
    /// <summary>
    /// Quests, keys and the purchase flag arrive already computed from LogUnlockedGate; only the
    /// database filename is read here.
    /// </summary>
    [Event("gateUnlocked")]
    protected class GateUnlockedEvent
    {
        public GateUnlockedEvent(int gateId, int numQuests, int numKeys, bool gateWasPurchased)
        {
            GateId = gateId;
            GateQuestsCompleted = numQuests;
            GateKeysReceived = numKeys;
            GateUnlockedByPurchase = gateWasPurchased;
            LevelDatabaseVersion = ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>((MapIdentifier)"Main").AssetBundleFilename;

        }

        RequiredParam<int> GateId { get; set; }
        RequiredParam<int> GateQuestsCompleted { get; set; }
        RequiredParam<int> GateKeysReceived { get; set; }
        RequiredParam<bool> GateUnlockedByPurchase { get; set; }
        OptionalParam<string> LevelDatabaseVersion { get; set; }
    }

    /// <summary>
    /// Base class for coin events. It always logs the coin total, session context and main database
    /// filename; mission, level and feature fields are added only when extraInfo is present and has
    /// a non-negative levelId.
    /// </summary>
    protected class BasicCoinsStateChangedEvent : BasicEvent
    {
        protected BasicCoinsStateChangedEvent(CoinShopDataForAnalytics extraInfo)
        {
            // The main database supplies the version filename and also turns extraInfo.levelId
            // into a human number.
            var mld = ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>((MapIdentifier)"Main");
            // The session comes from ManagerRepository and may be null, in which case Context and
            // LevelSessionId are empty strings.
            LevelSession session = ManagerRepository.Get<LevelSession>();

            // When extraInfo is null the property is assigned to itself, so it stays unassigned.
            ShopItemLocation = extraInfo != null ? extraInfo.location.ToString() : ShopItemLocation;
            LevelDatabaseVersion = mld.AssetBundleFilename;
            TotalAmount = ManagerRepository.Get<UserSettingsManager>().GetCoins();
            Context = session != null ? session.LevelProxy.GetAnalyticsDescriptor(session.LevelType) : string.Empty;
            LevelSessionId = session != null && session.SessionId != null ? session.SessionId.Id : string.Empty;

            if (extraInfo != null)
            {
                ShopItemLocation = extraInfo.location.ToString();
                // A negative levelId skips every mission field below, leaving MissionID, LevelId
                // and all quest, tournament and challenge fields unassigned.
                if (extraInfo.levelId >= 0)
                {
                    // missionId is the level's human number, while levelId keeps the raw database
                    // index.
                    int missionId = mld.GetHumanNumber(mld.GetLevel(extraInfo.levelId));
                    int levelId = extraInfo.levelId;

                    //If we're playing a side level, add a large chunk of data to the ID's
                    if (extraInfo.isGateLevel)
                    {
                        // Gate levels add the gate human number times 10000, so mission 15 in gate
                        // 2 becomes 20015.
                        missionId = missionId + (MainLevelDatabaseUtility.GetCurrentGateHumanNumber() * 10000);
                        levelId = levelId + (MainLevelDatabaseUtility.GetCurrentGateHumanNumber() * 10000);
                    }

                    DailyQuestManager qM = ManagerRepository.Get<DailyQuestManager>();
                    if (qM.PlayingDailyQuest)
                    {
                        DailyQuestNumber = qM.GetActiveQuestNumberForAnalytics();
                        // Daily quests add the quest number times 1000000 on top of any gate
                        // offset. Quest 3 at mission 15 gives 3000015, or 3020015 if the level is
                        // also in gate 2.
                        missionId = missionId + (qM.GetActiveQuestNumberForAnalytics() * 1000000);
                        levelId = levelId + (qM.GetActiveQuestNumberForAnalytics() * 1000000);
                    }

                    // The tournament and challenge checks read live manager flags, not extraInfo,
                    // so they reflect what is being played when the event is built.
                    TournamentManager tournamentManager = ManagerRepository.Get<TournamentManager>();
                    if (tournamentManager.PlayingTournamentLevel)
                    {
                        // We want to increment the dotId by 1 here, because it's used
                        // on the map and has to start from zero, but when we log the 
                        // ID we don't want it to be zero based.
                        TournamentLevel = tournamentManager.PlayingDotId + 1;
                        // Period and bucket come from the cloud manager's current values.
                        TournamentPeriod = ManagerRepository.Get<TournamentCloudManager>().PeriodId;
                        TournamentBucket = ManagerRepository.Get<TournamentCloudManager>().TournamentId;
                    }

                    var challengeMan = FeatureManager.GetFeatureHandler<SocialChallengeManager>();
                    if (challengeMan.PlayingChallengeLevel)
                    {
                        // The dot id is logged as the manager holds it, and the period comes from
                        // SocialChallengeMetaData.
                        ChallengeLevel = challengeMan.PlayingDotId;
                        ChallengePeriod = ManagerRepository.Get<SocialChallengeMetaData>().PeriodId;
                    }

                    // Assigned last so that both offsets are included.
                    MissionID = missionId;
                    LevelId = levelId;
                }
            }
        }
        RequiredParam<int> TotalAmount { get; set; }
        RequiredParam<string> Context { get; set; }
        RequiredParam<string> LevelSessionId { get; set; }
        OptionalParam<string> ShopItemLocation { get; set; }
        OptionalParam<string> ClientVersion { get; set; }
        OptionalParam<int> MissionID { get; set; }
        OptionalParam<int> LevelId { get; set; }
        OptionalParam<string> LevelDatabaseVersion { get; set; }
        OptionalParam<int> DailyQuestNumber { get; set; }
        OptionalParam<int> TournamentLevel { get; set; }
        OptionalParam<int> TournamentPeriod { get; set; }
        OptionalParam<int> TournamentBucket { get; set; }
        OptionalParam<int> ChallengeLevel { get; set; }
        OptionalParam<int> ChallengePeriod { get; set; }
    }

    [Event("coinsReceived")]
    protected class CoinsReceivedEvent : BasicCoinsStateChangedEvent
    {
        public CoinsReceivedEvent(CoinShopDataForAnalytics extraInfo, int amount, string product) : base(extraInfo)
        {
            ShopItemProduct = product;
            AmountReceived = amount;
            // Purchase session and transaction ids are set only when extraInfo exists; product and
            // amount are always set.
            if (extraInfo != null)
            {
                PurchaseSessionId = extraInfo.purchaseSessionId;
                TransactionId = extraInfo.transactionId;
            }
        }
        RequiredParam<string> ShopItemProduct { get; set; }
        RequiredParam<int> AmountReceived { get; set; }
        OptionalParam<string> PurchaseSessionId { get; set; }
        OptionalParam<string> TransactionId { get; set; }
    }

    [Event("coinsUsed")]
    protected class CoinsUsedEvent : BasicCoinsStateChangedEvent
    {
        public CoinsUsedEvent(CoinShopDataForAnalytics extraInfo, int amount, string product) : base(extraInfo)
        {
            ShopItemProduct = product;
            AmountUsed = amount;
        }
        RequiredParam<string> ShopItemProduct { get; set; }
        RequiredParam<int> AmountUsed { get; set; }
    }

    /// <summary>
    /// Both amounts are converted to strings, so they are logged as text parameters rather than as
    /// integers.
    /// </summary>
    [Event("debugCoinsModified")]
    protected class DebugCoinsModifiedEvent
    {
        public DebugCoinsModifiedEvent(int oldAmount, int newAmount, string causeTag)
        {
            OldAmount = oldAmount.ToString();
            NewAmount = newAmount.ToString();
            CauseTag = causeTag;
        }
        RequiredParam<string> OldAmount { get; set; }
        RequiredParam<string> NewAmount { get; set; }
        RequiredParam<string> CauseTag { get; set; }
    }

    [Event("mapSegmentDoneDownloading")]
    protected class MapSegmentDoneDownloadingEvent : BasicEvent
    {
        public MapSegmentDoneDownloadingEvent(string bundleId, bool success)
        {
            BundleId = bundleId;
            Success = success;
        }
        RequiredParam<string> BundleId { get; set; }
        RequiredParam<bool> Success { get; set; }
    }

    /// <summary>
    /// Reads the current tournament bucket and period from TournamentCloudManager at construction,
    /// and every subclass inherits both as required fields.
    /// </summary>
    protected class TournamentBasicEvent : BasicEvent
    {
        public TournamentBasicEvent()
        {
            TournamentBucket = ManagerRepository.Get<TournamentCloudManager>().TournamentId;
            TournamentPeriod = ManagerRepository.Get<TournamentCloudManager>().PeriodId;
        }
        RequiredParam<int> TournamentBucket { get; set; }
        RequiredParam<int> TournamentPeriod { get; set; }
    }

    /// <summary>
    /// Adds the rank name, placement and rewards string to the bucket and period set by
    /// TournamentBasicEvent.
    /// </summary>
    [Event("tournamentCompleted")]
    protected class TournamentCompletedEvent : TournamentBasicEvent
    {
        public TournamentCompletedEvent(TournamentRank rank, int placement, string rewards)
        {
            TournamentRank = rank.ToString();
            TournamentPlacement = placement;
            DebugString1 = rewards;
        }
        RequiredParam<string> TournamentRank { get; set; }
        RequiredParam<int> TournamentPlacement { get; set; }
        RequiredParam<string> DebugString1 { get; set; }
    }

    /// <summary>
    /// A value of -1 means "use the persisted entry": omitted arguments default to -1 and are
    /// replaced by ChallengeId and ChallengeEntryId from SocialChallengeManager's persisted state.
    /// Any other value, including 0, is logged as given.
    /// </summary>
    protected class ChallengeBasicEvent : BasicEvent
    {
        public ChallengeBasicEvent(int challengeId = -1, int challengeEntryId = -1)
        {
            // The version is the client's static challenge version, independent of the entry.
            ChallengeVersion = SocialChallengeManager.ClientChallengeVersion;
            ChallengeId = challengeId == -1 ? FeatureManager.GetFeatureHandler<SocialChallengeManager>().PersistedState.UserEntry.ChallengeId : challengeId;
            ChallengeEntryId = challengeEntryId == -1 ? FeatureManager.GetFeatureHandler<SocialChallengeManager>().PersistedState.UserEntry.ChallengeEntryId : challengeEntryId;
        }

        RequiredParam<int> ChallengeVersion { get; set; }
        RequiredParam<int> ChallengeId { get; set; }
        RequiredParam<int> ChallengeEntryId { get; set; }
    }

    /// <summary>
    /// Calls the base with default arguments, so its ids always come from persisted state.
    /// </summary>
    [Event("challengeChestOpened")]
    protected class ChallengeChestOpenedEvent : ChallengeBasicEvent
    {
        public ChallengeChestOpenedEvent(int rank)
        {
            ChestRank = rank;
        }
        RequiredParam<int> ChestRank { get; set; }
    }

    [Event("announcementAcceptClicked")]
    protected class AnnouncementAcceptClickedEvent : BasicEvent
    {
        public AnnouncementAcceptClickedEvent(string viewName)
        {
            ViewName = viewName;
        }
        RequiredParam<string> ViewName { get; set; }
    }

    /// <summary>
    /// Empty grouping base for the invite events; adds no fields beyond BasicEvent.
    /// </summary>
    protected class FacebookBasicEvent : BasicEvent
    {
    }

    [Event("facebookInviteAttempted")]
    protected class FacebookInviteAttemptedEvent : FacebookBasicEvent
    {
        public FacebookInviteAttemptedEvent(int numberOfFriendsInvited)
        {
            DebugInt1 = numberOfFriendsInvited;
        }
        RequiredParam<int> DebugInt1 { get; set; }
    }

    [Event("facebookInviteSucceeded")]
    protected class FacebookInviteSucceededEvent : FacebookBasicEvent
    {
        public FacebookInviteSucceededEvent(int numberOfFriendsInvited)
        {
            DebugInt1 = numberOfFriendsInvited;
        }
        RequiredParam<int> DebugInt1 { get; set; }
    }

    [Event("notificationRewardReceived")]
    protected class NotificationRewardReceivedEvent : BasicEvent
    {
        public NotificationRewardReceivedEvent(string rewards)
        {
            Rewards = rewards;
        }
        RequiredParam<string> Rewards { get; set; }
    }

    [Event("debugLevelResultViewCameraShakeError")]
    protected class DebugLevelResultViewCameraShakeErrorEvent : BasicEvent
    {
        public DebugLevelResultViewCameraShakeErrorEvent(string wrongView)
        {
            WrongView = wrongView;
        }
        RequiredParam<string> WrongView { get; set; }
    }

    /// <summary>
    /// Carries no parameters of its own; the event name alone records the action.
    /// </summary>
    [Event("userWatchedExtraMovesFreeBee")]
    protected class UserWatchedExtraMovesFreeBeeEvent : BasicEvent
    {
       
    }

    [Event("themeHuntItemCollected")]
    protected class ThemeHuntItemCollectedEvent
    {
        public ThemeHuntItemCollectedEvent(string huntId, int huntTotalItems, int huntItemId)
        {
            HuntId = huntId;
            HuntTotalItems = huntTotalItems;
            HuntItemId = huntItemId;
        }
        RequiredParam<string> HuntId { get; set; }
        RequiredParam<int> HuntTotalItems { get; set; }
        RequiredParam<int> HuntItemId { get; set; }
    }

    [Event("errorReportingFeatureUpgradeException", false)]
    protected class ErrorReportingFeatureUpgradeExceptionEvent : BasicEvent
    {
        /// <summary>
        /// e must be non-null. Stacktrace can be null for an exception object that was never
        /// thrown.
        /// </summary>
        public ErrorReportingFeatureUpgradeExceptionEvent(Exception e, int fromVersion, int toVersion)
        {
            FromVersion = fromVersion;
            ToVersion = toVersion;
            Exception = e.ToString();
            Stacktrace = e.StackTrace;
        }
        RequiredParam<string> Exception { get; set; }
        RequiredParam<string> Stacktrace { get; set; }
        RequiredParam<int> FromVersion { get; set; }
        RequiredParam<int> ToVersion { get; set; }
    }

    [Event("errorReportingFeatureUpgradeVersionEvent", false)]
    protected class ErrorReportingFeatureUpgradeVersionEvent : BasicEvent
    {
        public ErrorReportingFeatureUpgradeVersionEvent(int fromVersion, int toVersion, int resultVersion, int targetVersion)
        {
            FromVersion = fromVersion;
            ToVersion = toVersion;
            TargetVersion = targetVersion;
            ResultVersion = resultVersion;
        }
        RequiredParam<int> TargetVersion { get; set; }
        RequiredParam<int> FromVersion { get; set; }
        RequiredParam<int> ToVersion { get; set; }
        RequiredParam<int> ResultVersion { get; set; }
    }


    /// <summary>
    /// Each shared event carries only the values passed to its constructor.
    /// </summary>
    [Event("sharedLevelCompleted")]
    protected class SharedLevelCompletedEvent : BasicEvent
    {
        public SharedLevelCompletedEvent(int levelNumber)
        {
            LevelNumber = levelNumber;
        }
        RequiredParam<int> LevelNumber { get; set; }
    }
    [Event("sharedBeatAFriend")]
    protected class SharedBeatAFriendEvent : BasicEvent
    {
        public SharedBeatAFriendEvent(int levelNumber)
        {
            LevelNumber = levelNumber;
        }
        RequiredParam<int> LevelNumber { get; set; }
    }
    [Event("sharedTournamentLevelCompleted")]
    protected class SharedTournamentLevelCompletedEvent : BasicEvent
    {
        public SharedTournamentLevelCompletedEvent(int levelNumber)
        {
            LevelNumber = levelNumber;
        }
        RequiredParam<int> LevelNumber { get; set; }
    }
    [Event("sharedTournamentCompleted")]
    protected class SharedTournamentCompletedEvent : BasicEvent
    {
        public SharedTournamentCompletedEvent(int placement, string rank)
        {
            Placement = placement;
            Rank = rank;
        }
        RequiredParam<int> Placement { get; set; }
        RequiredParam<string> Rank { get; set; }
    }

    /// <summary>
    /// Adds SubContext and SubContextId to the session context fields inherited from
    /// BasicContextEvent.
    /// </summary>
    [Event("itemsUsed")]
    protected class ItemsUsed : BasicContextEvent
    {
        public ItemsUsed(List<ItemAmount> items, LevelSession levelSession, string subContext, string subContextId) : base(levelSession)
        {
            SubContext = subContext;
            SubContextId = subContextId;
        }
        OptionalParam<string> SubContext { get; set; }
        OptionalParam<string> SubContextId { get; set; }

        OptionalParam<int> UnlimitedLives { get; set; }
        OptionalParam<int> BoosterPiecePainter { get; set; }
        OptionalParam<int> BoosterPowerPieces { get; set; }
        OptionalParam<int> BoosterExtraMoves { get; set; }
        OptionalParam<int> BoosterColorDestroyer { get; set; }
        OptionalParam<int> BoosterRadiusDestroyer { get; set; }
        OptionalParam<int> TicketGold { get; set; }
        OptionalParam<int> TicketSilver { get; set; }
        OptionalParam<int> TicketBronze { get; set; }
        OptionalParam<int> Coin { get; set; }
    }
    /// <summary>
    /// Spreads the item list into one optional parameter per known item id; the comparison is exact
    /// and case-sensitive.
    /// </summary>
    [Event("itemsRecieved")]
    protected class ItemsRecieved : BasicContextEvent
    {
        public ItemsRecieved(List<ItemAmount> items, string featureType, string featureId, string rewardID, LevelSession session) : base(session)
        {
            RewardID = rewardID;
            FeatureID = featureId;
            FeatureType = featureType;
            // items must be non-null. A repeated item id overwrites the earlier amount, so Coin 50
            // followed by Coin 100 logs 100. Unmatched ids fall through the switch and are
            // dropped.
            foreach (var item in items)
            {
                switch (item.ItemId)
                {
                    case "UnlimitedLives":
                        UnlimitedLives = item.Amount;
                        break;
                    case "PiecePainter":
                        BoosterPiecePainter = item.Amount;
                        break;
                    case "PowerPieces":
                        BoosterPowerPieces = item.Amount;
                        break;
                    case "ExtraMoves":
                        BoosterExtraMoves = item.Amount;
                        break;
                    case "ColorDestroyer":
                        BoosterColorDestroyer = item.Amount;
                        break;
                    case "RadiusDestroyer":
                        BoosterRadiusDestroyer = item.Amount;
                        break;
                    case "TicketGold":
                        TicketGold = item.Amount;
                        break;
                    case "TicketSilver":
                        TicketSilver = item.Amount;
                        break;
                    case "TicketBronze":
                        TicketBronze = item.Amount;
                        break;
                    case "Coin":
                        Coin = item.Amount;
                        break;
                }
            }
        }

        OptionalParam<string> RewardID { get; set; }
        OptionalParam<string> FeatureID { get; set; }
        OptionalParam<string> FeatureType { get; set; }
        OptionalParam<int> UnlimitedLives { get; set; }
        OptionalParam<int> BoosterPiecePainter { get; set; }
        OptionalParam<int> BoosterPowerPieces { get; set; }
        OptionalParam<int> BoosterExtraMoves { get; set; }
        OptionalParam<int> BoosterColorDestroyer { get; set; }
        OptionalParam<int> BoosterRadiusDestroyer { get; set; }
        OptionalParam<int> TicketGold { get; set; }
        OptionalParam<int> TicketSilver { get; set; }
        OptionalParam<int> TicketBronze { get; set; }
        OptionalParam<int> Coin { get; set; }
    }

    /// <summary>
    /// Base class for mission events. It builds mission and level ids with the same gate and daily
    /// quest offsets as the coin events, but chooses them from levelType rather than from session
    /// or manager flags.
    /// </summary>
    protected class BasicMissionEvent : BasicEvent
    {
        protected BasicMissionEvent(LevelSession session, GameFlow.LevelType levelType)
        {
            // levelId is the raw database id, and missionId is the main-map human number of the
            // session's level.
            int levelId = session.LevelId;
            MainLevelDatabase mld = ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>((MapIdentifier)"Main");
            int missionId = ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>((MapIdentifier)"Main").GetHumanNumber(session.LevelProxy);
            string missionName = string.Empty;
            string context = string.Empty;

            // Multi-stage levels skip the offsets, name and context, so MissionName and Context
            // stay empty and both ids stay unadjusted.
            if(session.isMultipleStageLevel)
            {
            }
            else
            {
                //Append some numbers based on a types of level being played
                if (levelType == GameFlow.LevelType.Gate) {
                    // Gate offset: gate 2 turns mission 15 into 20015 and raises levelId by 20000.
                    missionId = missionId + (MainLevelDatabaseUtility.GetCurrentGateHumanNumber() * 10000);
                    levelId = levelId + (MainLevelDatabaseUtility.GetCurrentGateHumanNumber() * 10000);
                }

                if (levelType == GameFlow.LevelType.DailyQuest)
                {
                    DailyQuestManager qM = ManagerRepository.Get<DailyQuestManager>();
                    DailyQuestNumber = qM.GetActiveQuestNumberForAnalytics();
                    // Daily quest offset: quest 3 adds 3000000 to both ids, on top of any gate
                    // offset already applied.
                    missionId = missionId + (qM.GetActiveQuestNumberForAnalytics() * 1000000);
                    levelId = levelId + (qM.GetActiveQuestNumberForAnalytics() * 1000000);
                }

                if (levelType == GameFlow.LevelType.Tournament)
                {
                    // We want to increment the dotId by 1 here, because it's used
                    // on the map and has to start from zero, but when we log the 
                    // ID we don't want it to be zero based.
                    TournamentLevel = ManagerRepository.Get<TournamentManager>().PlayingDotId + 1;
                    TournamentPeriod = ManagerRepository.Get<TournamentCloudManager>().PeriodId;
                    TournamentBucket = ManagerRepository.Get<TournamentCloudManager>().TournamentId;
                }
                

                // Checked for every level type, so challenge context is added whenever the
                // challenge manager reports a challenge level.
                var challengeMan = FeatureManager.GetFeatureHandler<SocialChallengeManager>();
                if (challengeMan.PlayingChallengeLevel)
                {
                    // We want to increment the dotId by 1 here, because it's used
                    // on the map and has to start from zero, but when we log the 
                    // ID we don't want it to be zero based.
                    ChallengeLevel = challengeMan.PlayingDotId + 1;
                }

                if (!string.IsNullOrEmpty(session.Level.name))
                {
                    // Names longer than 70 characters are cut to their first 70 and shorter names
                    // are kept whole; a null or empty name leaves MissionName empty.
                    missionName = session.Level.name.Substring(0, Mathf.Min(session.Level.name.Length, 70));
                }
                // The context is built from the levelType argument, not from session.LevelType.
                context = session.LevelProxy.GetAnalyticsDescriptor(levelType);
            }

            MissionName = missionName;
            MissionId = missionId;
            LevelId = levelId;
            Context = context;
            // Reads session.Level without a null check, so Level must be non-null when this
            // constructor runs.
            IsTutorial = session.Level.tutorialSteps != null && session.Level.tutorialSteps.Count > 0;
            LevelDatabaseVersion = mld.AssetBundleFilename;
            // IsHard is set only for normal-level metadata; gate or other metadata leaves it
            // unassigned.
            NormalLevelMetaData data = session.LevelProxy.LevelMetaData as NormalLevelMetaData;
            if (data != null)
            {
                IsHard = session.LevelProxy.LevelDifficulty == LevelDifficulty.Hard;
            }

            // Set only when a feature instance id was found.
            string featureInstanceId = GetFeatureInstanceId(levelType);
            if (!string.IsNullOrEmpty(featureInstanceId))
            {
                SubContextIdentifier = featureInstanceId;
            }
        }

        /// <summary>
        /// Returns the activated instance id for treasure hunt and one-life challenge levels. It
        /// returns an empty string for all other level types, or when no instance is active.
        /// </summary>
        string GetFeatureInstanceId(GameFlow.LevelType levelType)
        {
            string ret = string.Empty;

            switch (levelType)
            {
                case GameFlow.LevelType.TreasureHunt:
                    {
                        ActivatedFeatureInstanceData data = FeatureManager.GetFeatureHandler<TreasureHuntManager>().GetActivatedFeature();
                        ret = data != null ? data.Id : string.Empty;
                    }
                    break;
                case GameFlow.LevelType.OneLifeChallenge:
                    {
                        ActivatedFeatureInstanceData data = FeatureManager.GetFeatureHandler<OneLifeChallengeManager>().GetActivatedFeature();
                        ret = data != null ? data.Id : string.Empty;
                    }
                    break;
            }

            return ret;
        }

        OptionalParam<int> DailyQuestNumber { get; set; }
        OptionalParam<int> TournamentLevel { get; set; }
        OptionalParam<int> TournamentPeriod { get; set; }
        OptionalParam<int> TournamentBucket { get; set; }
        OptionalParam<int> ChallengeLevel { get; set; }
        OptionalParam<bool> IsHard { get; set; }
        OptionalParam<string> SubContextIdentifier { get; set; }

        RequiredParam<string> MissionName { get; set; }
        RequiredParam<string> Context { get; set; }
        RequiredParam<int> MissionId { get; set; }
        RequiredParam<bool> IsTutorial { get; set; }
        RequiredParam<int> LevelId { get; set; }
        RequiredParam<string> LevelDatabaseVersion { get; set; }
    }

    /// <summary>
    /// Adds the score passed in; every other field comes from BasicMissionEvent.
    /// </summary>
    [Event("missionCompletedBeforeAftermath")]
    protected class MissionCompletedBeforeAftermathEvent : BasicMissionEvent
    {
        public MissionCompletedBeforeAftermathEvent(int score, LevelSession session, GameFlow.LevelType levelType) : base(session, levelType)
        {
            MissionPoints = score;
        }
        OptionalParam<int> MissionPoints { get; set; }
    }

    [Event("userConsented")]
    protected class UserConsentedEvent : BasicEvent
    {
        public UserConsentedEvent(string viewName, int age)
        {
            ViewName = viewName;
            Age = age;
        }
        RequiredParam<int> Age { get; set; }
        RequiredParam<string> ViewName { get; set; }
    }

    [Event("debugScreenOrientation")]
    protected class DebugScreenOrientationEvent : BasicEvent
    {
        public DebugScreenOrientationEvent()
        {
            // Uses a strict comparison, so a square screen reports false.
            InLandscapeMode = Screen.width > Screen.height;
        }
        RequiredParam<bool> InLandscapeMode { get; set; }
    }
}
