using ElraTro.Audio;
using UnityEngine;
using VelviNia.AgeInfo;
using VelviNia.FeatureManager;
using VelviNia.Foundation;
using VelviNia.HardLevels.HardLevels;
using VelviNia.PuzzleGame.Gate;
using VelviNia.PuzzleGame.HotStreak;
using VelviNia.PuzzleGame.MainLevels;
using VelviNia.PuzzleGame.ReengagementRewards;
using VelviNia.PuzzleGame.ThemeHunt;

/// <summary>
/// The start object of the scene: creates the game's managers and registers them where the game
/// reads them (ManagerRepository, the singletons' Instance), loads the saved user settings, sets up
/// the map popups and opens the title screen after the age gate.
/// </summary>
public class GameStart : MonoBehaviour
{
	/// <summary>
	/// Views whose prefab the scene holds: their layout (the entries of the lists they index) is in
	/// Resources/Views/&lt;name&gt;; the other views are made as empty prefabs.
	/// </summary>
	static readonly System.Type[] ViewPrefabs = { typeof(LevelStartView), typeof(MasteryChallengeLevelStartView), typeof(TournamentView), typeof(TournamentLeaderboardView), typeof(DailyQuestView), typeof(ThemeHuntRewardView),
		typeof(GameView), typeof(GameBackgroundView), typeof(MapViewButtons), typeof(LevelResultView), typeof(LevelFailedView), typeof(MapView),
		typeof(BeeBrilliant.ThemeHunt.Views.ThemeHuntEndedView), typeof(ChallengeChestView) };

	void Start()
	{
		// Configuration and the outside services come first: everything else reads them.
		var configurationManager = new Synetro.ConfigurationManager();
		ManagerRepository.Set(configurationManager);

		var cloudClient = new CloudClient();
		ManagerRepository.Set(cloudClient);
		new Analytics(cloudClient, configurationManager);

		var facebookClient = new FacebookClient();
		ManagerRepository.Set(facebookClient);
		ManagerRepository.Set(new FacebookLoginManager(facebookClient, cloudClient));
		ManagerRepository.Set(new FacebookRequestManager(facebookClient));

		var adManager = new AdManager();
		ManagerRepository.Set(adManager);
		ManagerRepository.Set<AdManagerBase>(adManager);
		var inAppPurchaseManager = new InAppPurchaseManager();
		ManagerRepository.Set(inAppPurchaseManager);
		ManagerRepository.Set<InAppPurchaseManagerBase>(inAppPurchaseManager);

		ManagerRepository.Set(new GameMusicManager());
		ManagerRepository.Set(new RemoteNotificationManager());
		ManagerRepository.Set(new ReviewManager());
		ManagerRepository.Set(new LeaderboardManager(cloudClient));

		// The saved settings (upgraded to the current layout as they load).
		var userSettingsManager = new UserSettingsManager(cloudClient, UserSettingsUpgrader.Upgrade);
		ManagerRepository.Set(userSettingsManager);

		// Levels and progress.
		var levelDatabaseCollection = new LevelDatabaseCollection();
		ManagerRepository.Set(levelDatabaseCollection);
		var mainProgressionManager = new MainProgressionManager(levelDatabaseCollection, () => userSettingsManager.LevelDatabaseState, userSettingsManager.SaveLocalPrivateUserSettings);
		ManagerRepository.Set(mainProgressionManager);
		var gateManager = new GateManager(() => userSettingsManager.GateManagerState, userSettingsManager.SaveLocalPrivateUserSettings);
		ManagerRepository.Set(gateManager);
		var mapStreamerCollection = new MapStreamerCollection();
		ManagerRepository.Set(mapStreamerCollection);
		mapStreamerCollection.Register((MapIdentifier)"Challenge", new MapSettings { mapBuilder = Resources.Load<MapBuilderChallenge>("Maps/MapBuilderChallenge") });
		mapStreamerCollection.Register((MapIdentifier)"Main", new MapSettings { mapBuilder = Resources.Load<MapBuilder>("Maps/MapBuilder") });
		mapStreamerCollection.Register((MapIdentifier)"MasteryChallenge", new MapSettings { mapBuilder = Resources.Load<MapBuilderMasteryChallenge>("Maps/MapBuilderMasteryChallenge") });

		// A fresh popup registry, so a start never keeps the popups of an earlier one.
		var mapPopupManager = new MapPopupManager();
		MapPopupManager.Instance = mapPopupManager;
		var featureManager = new FeatureManager(new Synetro.FeatureManagerProvider(), () => userSettingsManager.FeatureManagerState, userSettingsManager.SaveLocalPrivateUserSettings);

		// The game's own managers.
		var gameEventManager = new GameEventManager();
		ManagerRepository.Set(gameEventManager);
		ManagerRepository.Set(new LevelSession(gameEventManager));
		var celebrationManager = new CelebrationManager();
		ManagerRepository.Set(celebrationManager);
		var boostManager = new BoostManager(userSettingsManager);
		ManagerRepository.Set(boostManager);
		var currencySystemManager = new CurrencySystemManager();
		ManagerRepository.Set(currencySystemManager);
		var badgeManager = new BadgeManager();
		ManagerRepository.Set(badgeManager);

		var tournamentCloudManager = new TournamentCloudManager(cloudClient);
		ManagerRepository.Set(tournamentCloudManager);
		var tournamentManager = new TournamentManager(tournamentCloudManager);
		ManagerRepository.Set(tournamentManager);
		// The tournament's state as the server keeps it: the tournament view only refreshes it.
		FiberCtrl.Pool.Run(tournamentCloudManager.UpdateStatus(null));

		var livesManager = new LivesManager(userSettingsManager, configurationManager);
		ManagerRepository.Set(livesManager);
		ManagerRepository.Set(new WatchVideoEarnLifeManager(adManager));
		var vipManager = new VipManager(userSettingsManager, configurationManager);
		ManagerRepository.Set(vipManager);
		var shopManager = new ShopManager(inAppPurchaseManager, userSettingsManager, configurationManager, livesManager, boostManager, vipManager, celebrationManager, tournamentManager);
		ManagerRepository.Set(shopManager);
		ManagerRepository.Set(new PresentsManager(userSettingsManager, configurationManager, boostManager, celebrationManager));
		ManagerRepository.Set(new UserCareManager(boostManager));
		ManagerRepository.Set(new FirstTimeUserExperienceManager(mainProgressionManager.GetFarthestUnlockedLevelIndex() == 0));
		ManagerRepository.Set(new AchievementsManager(Database.AchievementsDatabase, gameEventManager, userSettingsManager, configurationManager));
		ManagerRepository.Set(new Code.System.SpecialContinue.SpecialContinueManager(configurationManager, levelDatabaseCollection, mainProgressionManager));
		ManagerRepository.Set(new ReengagementRewardManager(new Synetro.ReengagementRewardManagerProvider(userSettingsManager, configurationManager, SingletonAsset<ItemDatabase>.Instance, gateManager, gameEventManager)));

		// Map popups: these register themselves with the map popup manager as they are created.
		var dailyQuestManager = new DailyQuestManager(configurationManager, currencySystemManager, badgeManager, celebrationManager, gameEventManager, levelDatabaseCollection, userSettingsManager);
		ManagerRepository.Set(dailyQuestManager);
		var adFreePeriodEndManager = new AdFreePeriodEndManager(userSettingsManager, configurationManager, inAppPurchaseManager, featureManager, adManager, shopManager, adManager);
		ManagerRepository.Set(adFreePeriodEndManager);
		// The ads library asks the game whether ads are off (a no-ads trial or subscription, a paying player) each time one would show.
		adManager.AdsDisabled = () => adFreePeriodEndManager.IsAdControlSystemInitialized() && adFreePeriodEndManager.IsAdsDisabled;
		ManagerRepository.Set(new CrossPromotionManager(configurationManager, adManager, new AssetBundleManager(), UIViewManager.Instance));
		MasteryChallengeManager.CreateInstance(featureManager, new Synetro.MasteryChallengeManagerProvider(mapPopupManager, configurationManager));
		new MasteryChallengeStartPopup();
		new MasteryChallengeEndPopup();
		// ... and these do not.
		mapPopupManager.RegisterPopupObject(new DailyQuestUnlockedSessionStartPopup(dailyQuestManager));
		mapPopupManager.RegisterPopupObject(new VipReminderPopup(levelDatabaseCollection));

		// The timed features (the ones that are map popups register themselves too).
		featureManager.RegisterFeatureHandler(new LevelReleaseManager());
		featureManager.RegisterFeatureHandler(new HardLevelsManager());
		featureManager.RegisterFeatureHandler(new HotStreakManager(gameEventManager));
		featureManager.RegisterFeatureHandler(new LevelRushManager());
		featureManager.RegisterFeatureHandler(new TreasureHuntManager(null, gameEventManager));
		featureManager.RegisterFeatureHandler(new OneLifeChallengeManager());
		ManagerRepository.Set(new SocialChallengeMetaData());
		featureManager.RegisterFeatureHandler(new SocialChallengeManager(cloudClient, configurationManager));
		featureManager.RegisterFeatureHandler(new ThemeHuntManagerBase(gameEventManager));
		featureManager.UpdateFeatureLists(null);

		// A VIP's bonus of the day, given once per day at the start.
		vipManager.ClaimDayBonus();
		userSettingsManager.SyncUserSettings();
		GameSessionManager.Instance.StartNewSession();

		foreach (System.Type viewType in ViewPrefabs)
		{
			UIViewManager.Instance.AddNewViewToPool(Resources.Load("Views/" + viewType.Name, viewType) as UIView);
		}

		var ageInfoManager = new AgeInfoManager(new Synetro.AgeInfoManagerProvider(configurationManager));
		ManagerRepository.Set(ageInfoManager);
		FiberCtrl.Pool.Run(ShowTitle(ageInfoManager));
	}

	/// <summary>
	/// The age gate (when the configuration asks for it) comes before the title screen.
	/// </summary>
	System.Collections.IEnumerator ShowTitle(AgeInfoManager ageInfoManager)
	{
		yield return ageInfoManager.EnsureAgeGiven();
		UIViewManager.Instance.ShowView<IntroView>();
	}
}
