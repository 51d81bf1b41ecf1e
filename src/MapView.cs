/*
 * Runs the main level map screen. When the view appears it binds to many manager events. A startup
 * fiber then plays, in order, the return transition, the first-time tutorial, a crash notice,
 * notification rewards, the star fly-in, doodad drops, review and popup prompts, an interstitial
 * and possibly a level start. Tapping a map dot goes through a lives check and then opens a gate
 * view, the tutorial or a normal level through GameFlow. Base-class state such as didProgress,
 * lastLevelPlayedType and levelToShowAtStartup steers most of these choices, and the static
 * ShowDoodads flag publishes whether doodads may be drawn. Each subscription made in
 * ViewWillAppear has a matching removal in ViewWillDisappear.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fibers;
using ElraTro.Audio;
using Synetro;
using UnityEngine;
using VelviNia.FeatureManager;
using VelviNia.FeatureManager.DataClasses;
using VelviNia.Foundation;
using VelviNia.Localization;
using VelviNia.HardLevels.HardLevels;
using VelviNia.PuzzleGame.MainLevels;
using VelviNia.PuzzleGame.Gate;
using VelviNia.PuzzleGame.ReengagementRewards;
using System;

/// <summary>
/// View for showing all the levels on the map
/// </summary>
public class MapView : MapViewBase, MapStreamer.IDataProvider
{
	/// <summary>
	/// Hands MapPopupManager the map's progress animation and popup configuration, keeping a
	/// reference back to the owning view.
	/// </summary>
	private class PopupManagerProvider : MapPopupManager.IPopupManagerProvider
	{
		private readonly MapView mapView;

		public PopupManagerProvider(MapView mapView)
		{
			this.mapView = mapView;
		}

		public IEnumerator AnimateProgress()
		{
			// Moving the avatar only follows a normal main-map level, and is skipped when every
			// level is already completed.
			if (mapView.allLevelsCompleted || !mapView.LastPlayedLevelBelongsToCurrentMap()) {
				yield break;
			}

			// The avatar walks from the level before the farthest unlocked one to that level, e.g.
			// from index 9 to index 10 when index 10 is the farthest unlocked.
			var targetLevel = MainProgressionManager.Instance.GetFarthestUnlockedLevelProxy();
			yield return mapView.MovePlayerAvatar(targetLevel.PreviousLevel, targetLevel);
		}

		public MapPopupManager.PopupConfig PopupConfig
		{
			get
			{
				return Synetro.ConfigurationManager.Get<MapPopupManager.PopupConfig>();
			}
		}
	}

	private LevelRushManager LevelRushManager
	{
		get
		{
			// Fetched from FeatureManager on every access; no reference is kept.
			return FeatureManager.GetFeatureHandler<LevelRushManager>();
		}
	}

	[Header("Map View")]
	[SerializeField]
	private PlayerAvatarMapLocation playerAvatarMapLocation;

	public GameObject wakeParticle;

	/// <summary>
	/// Static, so it can be read without a MapView reference; it is set in ViewWillAppear and at
	/// the end of DropDoodads.
	/// </summary>
	public static bool ShowDoodads { get; private set; }

	int MapStreamer.IDataProvider.MaxAvailableLevel
	{
		get
		{
			// Gives MapStreamer its upper level bound, taken from MainProgressionManager on each
			// read.
			return MainProgressionManager.Instance.MaxAvailableLevel;
		}
	}

	/// <summary>
	/// Set by the ReviewManager.MarkRun callback; when true, the scene-transition interstitial is
	/// skipped.
	/// </summary>
	private bool askForReviewShown;

	private Synetro.Gates.GateHelper gateHelper = new Synetro.Gates.GateHelper();

	/// <summary>
	/// Result of the last MapPopupManager.Run; it decides the interstitial and whether a level
	/// start view follows.
	/// </summary>
	private MapPopupManager.PopupResult popupResult;

	protected override LevelDatabaseCollection LevelDatabaseCollection
	{
		get
		{
			return ManagerRepository.Get<LevelDatabaseCollection>();
		}
	}

	protected override MapStreamerCollection MapStreamerCollection
	{
		get
		{
			return ManagerRepository.Get<MapStreamerCollection>();
		}
	}

	protected override void ViewLoad(object[] parameters)
	{
		// ViewWillAppear and StartupSequence read ftueManager, so it is assigned here, before the
		// view appears.
		ftueManager = ManagerRepository.Get<FirstTimeUserExperienceManager>();

		base.ViewLoad(parameters);
		// Flags the texture streamer to refresh its asset bundles; ViewWillAppear sets the same
		// flag again on each appearance.
		TextureStreamerAssetBundleManager.Instance.DataProvider.PendingDoUpdateAssetBundles = true;

	}

	/// <summary>
	/// Level index the scroll buttons last centred the camera on; it starts at 0 and is clamped to
	/// the database range by RefocusCameraOnLevel.
	/// </summary>
	int currentlyFocusedLevel;
	FirstTimeUserExperienceManager ftueManager;

	protected override void ViewWillAppear()
	{
		base.ViewWillAppear();

		// During the first-time tutorial the button overlay is hidden and the scroll is pinned at
		// a fixed offset; StartupSequence shows the UI again after the tutorial animation.
		if (ftueManager.IsRunning) {
			ButtonView.HideUI ();
			mapStreamer.ScrollPanel.SetScroll (new Vector2 (0, -159));
		}

		//Initialize playerAvatar	
		playerAvatarMapLocation.Initialize (GetMapAvatarDataRetriever ());
		
		ScreenSizeChanged ();

		// Returning to the map ends any level session still marked active.
		if (ManagerRepository.Get<LevelSession> ().State != LevelSession.SessionState.InActive) {
			ManagerRepository.Get<LevelSession> ().SetState (LevelSession.SessionState.InActive);
		}
		ManagerRepository.Get<GameEventManager> ().Emit (GameEventType.MapScreenStarted);
		ManagerRepository.Get<AdManager> ().InitializeIfEnabled ();

		LevelRushManager.SpawnPresentsIfNeeded ();
		TimeStampManager.Instance.PerformSaveIfNeeded ();
		// Each handler added here is removed in ViewWillDisappear, so the managers stop calling
		// into the view once it leaves the screen.
		ManagerRepository.Get<GateManager> ().GateUnlocked += GateUnlockedHandler;
		ManagerRepository.Get<FacebookClient> ().FacebookLogout += UpdateAllAvatars;
		ManagerRepository.Get<FacebookClient> ().FacebookLogin += OnFacebookLoginSync;
		ManagerRepository.Get<LeaderboardManager> ().CachedCloudScoresChanged += UpdateOtherAvatars;
		GameSessionManager.Instance.NewSessionStarted += TryStartStartupSequence;
		ManagerRepository.Get<UserSettingsManager> ().SettingsSynced += UserSettingsSyncedHandler;
		ManagerRepository.Get<RemoteNotificationManager> ().OnNotificationReceivedWithReward += ShowNotificationRewards;
		FeatureManager.GetFeatureHandler<LevelReleaseManager> ().OnFeatureUpdated += FeatureUpdatedHandler;
		FeatureManager.Instance.OnFeatureDeactivated += OnFeatureDeactivated;
		ManagerRepository.Get<AdManager> ().RequestBannerAd();


		TextureStreamerAssetBundleManager.Instance.DataProvider.PendingDoUpdateAssetBundles = true;

		int lastPlayedLevelHumanNumber = MainProgressionManager.Instance.GetFarthestCompletedLevelHumanNumber();
		// && binds tighter than ||, so doodads stay hidden below level 2, and at level 2 only when
		// the player just progressed, because StartupSequence then drops them with an animation.
		// E.g. farthest completed 2 with didProgress gives false, 2 without progress gives true,
		// and 5 gives true.
		if (lastPlayedLevelHumanNumber == 2 && didProgress || lastPlayedLevelHumanNumber < 2) {
			ShowDoodads = false;
		} else {
			ShowDoodads = true;
		}
	}

	private void FeatureUpdatedHandler ()
	{
		// Persists main progression whenever the level-release feature updates.
		ManagerRepository.Get<MainProgressionManager>().Save();
	}

	private void GateUnlockedHandler(LevelProxy gateLevel)
	{	
	}

	protected override void ViewWillDisappear()
	{
		base.ViewWillDisappear();
		ManagerRepository.Get<GateManager> ().GateUnlocked -= GateUnlockedHandler;
		ManagerRepository.Get<FacebookClient> ().FacebookLogout -= UpdateAllAvatars;
		ManagerRepository.Get<FacebookClient> ().FacebookLogin -= OnFacebookLoginSync;
		// Also drops a pending one-shot handler added by OnFacebookLoginSync, in case that sync
		// never arrived while the map was shown.
		ManagerRepository.Get<UserSettingsManager> ().SettingsSynced -= RefreshPositionAfterLoginSync;
		ManagerRepository.Get<LeaderboardManager> ().CachedCloudScoresChanged -= UpdateOtherAvatars;
		GameSessionManager.Instance.NewSessionStarted -= TryStartStartupSequence;
		ManagerRepository.Get<UserSettingsManager> ().SettingsSynced -= UserSettingsSyncedHandler;
		ManagerRepository.Get<RemoteNotificationManager> ().OnNotificationReceivedWithReward -= ShowNotificationRewards;
		FeatureManager.Instance.OnFeatureDeactivated -= OnFeatureDeactivated;
		FeatureManager.GetFeatureHandler<LevelReleaseManager> ().OnFeatureUpdated -= FeatureUpdatedHandler;
	}

    protected override void OnFacebookLoginSync ()
	{
		// Defers the refresh until the next settings sync after login;
		// RefreshPositionAfterLoginSync removes itself when it fires.
		ManagerRepository.Get<UserSettingsManager>().SettingsSynced += RefreshPositionAfterLoginSync;
	}

	private void RefreshPositionAfterLoginSync(UserSettingsManager userSettingsManager)
	{
		// Unsubscribes first so the refresh runs at most once per login.
		ManagerRepository.Get<UserSettingsManager> ().SettingsSynced -= RefreshPositionAfterLoginSync;

        // ReferenceEquals tests only for a real null reference and bypasses UnityEngine.Object's
        // overloaded equality.
        if (!object.ReferenceEquals(gameObject, null))
        {
            UpdateAll();
            RefocusCamera();
        }
	}

	public override void UpdateAll ()
	{
		base.UpdateAll ();
		// After the base refresh, the player avatar location component is updated as well.
		playerAvatarMapLocation.UpdatePlayerAvatar ();
	}

	private bool WillShowLevelStartView()
	{
		// True when a level was chosen for startup, when a gate was just played with progress, or
		// when nothing is unlocked past index 0, as for a fresh player.
		return levelToShowAtStartup.IsValid ||
			(lastLevelPlayedType == GameFlow.LevelType.Gate.ToString () && didProgress) ||
			MainProgressionManager.Instance.GetFarthestUnlockedLevelIndex() <= 0;
	}


	private void TryStartStartupSequence()
	{
		 //We're the top view
		if (UIViewManager.Instance.TopLayer.View == this || UIViewManager.Instance.TopLayer.View == UIViewManager.Instance.FindView<MapViewButtons>()) {
			// If a sequence is already running, or the map is not on top, control falls through to
			// MapPopupManager.ConsumeNewSession; only starting a fresh sequence returns early.
			if (startupSequenceFiber.IsTerminated) {
				RunStartupSequence ();
				return;
			}
			//else: There's already a startup sequence running, can ignore
		}
		//However the map isn't active.. another player has to handle this
		MapPopupManager.Instance.ConsumeNewSession ();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
	}

	protected override IEnumerator StartupSequence()
	{
		// Waits out any interstitial still on screen before the map animates.
		yield return ManagerRepository.Get<AdManager>().WaitForInterstitialShowing();

		// The avatar is hidden while the tutorial plays or while the level-2 doodad drop is
		// pending; a later ToggleAvatar(true) shows it again.
		if (ftueManager.IsRunning || (didProgress && MainProgressionManager.Instance.GetFarthestCompletedLevelHumanNumber() == 2) ) {
			ToggleAvatar (false);
		}

		yield return TransitionAnimation.AnimateOut (false);

		if (ftueManager.IsRunning) {
			ManagerRepository.Get<GameMusicManager> ().SetBackgroundMusic (null);

			yield return FirstPlayMapAnimation ();
			yield return ButtonView.ShowUI ();
		}
		// Cleared here whether or not the tutorial ran, so every later step sees it false.
		ftueManager.IsRunning = false;

		// Background music was silenced for the tutorial; menu music resumes here in every case.
		ManagerRepository.Get<GameMusicManager>().SetBackgroundMusic(Database.Sounds.MenuMusic);
		ManagerRepository.Get<AdManager>().ShowBannerAd();

		// The crash flag is reset only after the player closes the message box, so the notice is
		// not lost if the sequence stops earlier.
		if (ManagerRepository.Get<UserCareManager>().crashedInLastSession)
		{
			// Show the message box, inform about the crash
			UIViewManager.UIViewStateGeneric<MessageBoxLargeView> vs = UIViewManager.Instance.ShowView<MessageBoxLargeView>(L.Get("Whoops!"), L.Get("Looks like ElraTro crashed the last time you played. But don't worry, we have returned any coins and boosters you might have lost!"), L.Get("OK"));
			yield return vs.WaitForClose();

			// Clear the flag
			ManagerRepository.Get<UserCareManager>().ResetCrashCheck();
		}
			
		// Rewards already pending from remote notifications are shown here; rewards that arrive
		// later go through ShowNotificationRewards.
		if (ManagerRepository.Get<RemoteNotificationManager> ().GetPendingItems ().Count > 0)
		{
			yield return ShowNotificationRewardsCr();
		}	

		if (!ftueManager.IsRunning) {
				
			yield return AnimateStarsOnMap ();	
			yield return FiberHelper.Wait(0.1f);
		}
		TransitionAnimation.Clear ();

		// After a daily quest, the result view appears only if the player progressed. The quest
		// view then opens, and the doodads, review, popups and level start are all skipped.
		if (lastLevelPlayedType == GameFlow.LevelType.DailyQuest.ToString()) {
			if (didProgress) {
				UIViewManager.UIViewStateGeneric<DailyQuestResultView> vs = UIViewManager.Instance.ShowView<DailyQuestResultView>();
				yield return vs.WaitForClose();
			}
			ManagerRepository.Get<DailyQuestManager>().Show();

			yield break;
		}

		// Reaching level 2 in this session triggers the doodad drop, which also sets ShowDoodads.
		if ( didProgress && MainProgressionManager.Instance.GetFarthestCompletedLevelHumanNumber() == 2) {
			yield return DropDoodads ();
		}

		ToggleAvatar (true);

		// Reset before each run so that an earlier sequence's review result cannot suppress this
		// run's interstitial.
		askForReviewShown = false;

		if(didProgress) {
			// MarkRun reports through the callback whether a review prompt appeared.
			yield return ManagerRepository.Get<ReviewManager>().MarkRun((didShow) => askForReviewShown = didShow);
		}

		// Passes the farthest unlocked index only after progress, otherwise -1.
		yield return MapPopupManager.Instance.Run(new PopupManagerProvider(this), WillShowLevelStartView(), didProgress ? FarthestUnlockedLevel.Index : -1);

		popupResult = MapPopupManager.Instance.popupResult;

		// The interstitial plays only when neither a review prompt nor any popup was shown, so it
		// never follows one of them.
		if (!askForReviewShown && !popupResult.AnyPopupsShowed) {
			yield return ManagerRepository.Get<AdManager> ().ShowSceneTransitionInterstitial ();
		}

		if (popupResult.shouldShowLevelStartView)
		{
			yield return ShowLevelStartView();
		}
	}

	private void ToggleAvatar(bool enabled) {
		// Enabling an avatar that is already active returns at once, so its position is not
		// recomputed; disabling always applies.
		if (mapAvatarController.gameObject.activeInHierarchy && enabled) {
			return;
		}

		mapAvatarController.gameObject.SetActive(enabled);
		mapAvatarController.SetPlayerAvatarActive (enabled);

		if (enabled) {
			mapAvatarController.UpdateAllAvatars ();
			mapAvatarController.UpdatePlayerAvatarPosition ();
		}
	}

	private IEnumerator DropDoodads() {
		// Gathers the levels at which features and boosters unlock, sorts them ascending and drops
		// the four highest; each remaining level gets a doodad animation. E.g. [12, 3, 25, 5, 8,
		// 20] sorts to [3, 5, 8, 12, 20, 25] and keeps [3, 5].
		List<int> sortedDoodadsLevels = new List<int> ();
		sortedDoodadsLevels.AddRange (GameFeaturesManager.GetUnlockLevelsForFeatures());
		sortedDoodadsLevels.AddRange(Database.ProgressDatabase.GetAllUnlockLevelsForBoosters ());
		sortedDoodadsLevels.Sort (delegate(int x, int y) {	
			if (x < y) {
				return -1;
			} else if (x > y) {
				return 1;
			}
			else {
				return 0;
			}
		});
			
		// The combined list must hold at least four entries; with fewer, RemoveRange throws.
		sortedDoodadsLevels.RemoveRange (sortedDoodadsLevels.Count - 4, 4);

		for (int i = 0; i < sortedDoodadsLevels.Count; i++) {
			// FocusOnLevel is given the unlock level minus one, e.g. unlock level 3 centres index
			// 2.
			yield return FocusOnLevel (sortedDoodadsLevels [i] - 1, 0.5f, Database.Curves.easeIn);
			// BroadcastMessage passes the raw unlock level to every DropDoodadAnimation receiver
			// under this view. The loop then polls each frame until MapPowerUpDoodad reports the
			// drop finished, so the drops play one at a time.
			BroadcastMessage("DropDoodadAnimation", sortedDoodadsLevels[i]);
			while (MapPowerUpDoodad.IsDroppingDoodad) {
				yield return null;
			}
		}

		ShowDoodads = true;
		ToggleAvatar (true);
		// The drop sequence ends centred on level index 2.
		yield return FocusOnLevel (2, 0.8f, Database.Curves.easeIn);
	}

	public IEnumerator FirstPlayMapAnimation()
	{
		// The completion handler is attached only while the tutorial animation runs, so it cannot
		// fire on a later FirstPlayAnimation run.
		FirstPlayAnimation.OnCompleted += OnFirstPlayAnimationCompleted;
		yield return ftueManager.RunMapLevelsAnimation (12, 4f, 0.2f);
		FirstPlayAnimation.OnCompleted -= OnFirstPlayAnimationCompleted;
	}

	private void OnFirstPlayAnimationCompleted()
	{
		// Lets the avatar appear as soon as the animation finishes, before StartupSequence
		// resumes.
		ftueManager.IsRunning = false;
		ToggleAvatar (true);
	}

	protected override bool LastPlayedLevelBelongsToCurrentMap()
	{
		// Only a normal level counts as part of this map; gates, daily quests and other types
		// return false.
		return lastLevelPlayedType == GameFlow.LevelType.Normal.ToString();
	}

	protected override MapStreamer.IDataProvider GetMapStreamerDataProvider
	{
		get
		{
			return this;
		}
	}

	protected override void SubscribeToFriendsAndSettingsSynced(Action callback)
	{
		ManagerRepository.Get<CloudClient>().FriendsAndSettingsSynced += callback;
	}

	protected override void UnsubscribeToFriendsAndSettingsSynced(Action callback)
	{
		ManagerRepository.Get<CloudClient>().FriendsAndSettingsSynced -= callback;
	}

	protected override void SubscribeToVIPStateChange(Action<bool> callback)
	{
		ManagerRepository.Get<VipManager>().VipStateChanged += callback;
	}

	protected override void UnsubscribeToVIPStateChange(Action<bool> callback)
	{
		ManagerRepository.Get<VipManager>().VipStateChanged -= callback;
	}
		
	private IEnumerator ShowLevelStartView()
	{
		// An explicit startup level takes priority over the farthest unlocked one.
		LevelProxy targetLevel = levelToShowAtStartup.IsValid ? levelToShowAtStartup : FarthestUnlockedLevel;

		// After a gate level, if a gate is still current, the quests info view is shown. Otherwise
		// a gate target shows the unlock view, and a level target starts play.
		if (lastLevelPlayedType == GameFlow.LevelType.Gate.ToString() && ManagerRepository.Get<GateManager> ().GetCurrentGate () != LevelProxy.Invalid) {
			UIViewManager.UIViewStateGeneric<PlayQuestsInfoView> vs = UIViewManager.Instance.ShowView<PlayQuestsInfoView> ();
			yield return vs.WaitForClose ();
		}
		else if (targetLevel.IsGate()) {
			LevelProxy gate = ManagerRepository.Get<GateManager>().GetCurrentGate();

			if (gate.IsValid) {
				UIViewManager.UIViewStateGeneric<UnlockMoreLevelsView> vs = UIViewManager.Instance.ShowView<UnlockMoreLevelsView> (gate.Index);
				yield return vs.WaitForClose ();
			}
		}
		else if (targetLevel.IsValid && targetLevel.IsLevel()) {

			// The out-of-lives flow may refill lives, so the count is read again before a level
			// starts.
			if (ManagerRepository.Get<UserSettingsManager>().Lives <= 0)
                {
                    yield return HandleOutOfLives();
                }
			if (ManagerRepository.Get<UserSettingsManager>().Lives > 0) {
				// With nothing unlocked past index 0, the first Main level is built directly from
				// the database; otherwise the target level starts.
				LevelProxy proxyToStart = MainProgressionManager.Instance.GetFarthestUnlockedLevelProxy().Index <= 0 ? new LevelProxy(ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>((MapIdentifier)"Main"), 0) : targetLevel;
				StartNewNormalLevelGame (proxyToStart, proxyToStart.Index);
			}

		}
	}

	public void StartNewNormalLevelGame(LevelProxy proxy, int levelId)
	{
		var flowParameters = new GameFlow.LevelFlowParameters
		{
			levelProxy = proxy,
			levelIndex = levelId,
			titleText = string.Format(L.Get("Level {0}"), proxy.DisplayName),
			numberOfStars = proxy.Stars,
			previousPoints = proxy.Points,
			levelType = GameFlow.LevelType.Normal,
		};

		var reengagementRewardManager = ManagerRepository.Get<ReengagementRewardManager>();

		// The extra-moves booster is added only from level id 3 upward while the re-engagement
		// reward applies; e.g. level id 2 never gets it.
		if (reengagementRewardManager.IsActiveOnLevel(levelId) && levelId >= 3) {
			flowParameters.boosters.Add(StartBoosterType.ExtraMoves);
		}

		GameFlow.StartNewGameFlow(flowParameters);
	}

	protected override UIViewManager.UIViewState ShowNoMoreLivesView()
	{
		return UIViewManager.Instance.ShowView<NoMoreLivesView>();
	}

    protected override IEnumerator ShowCrossPromotionView()
    {
		yield return ManagerRepository.Get<CrossPromotionManager>().ShowPopup(false, "OutOfLives");
    }

	protected override MapAvatarController.IDataRetriever GetMapAvatarDataRetriever()
	{
		return new MainMapAvatarDataRetriever(this, ManagerRepository.Get<CloudClient>(), ManagerRepository.Get<VipManager>());
	}

	protected override UIViewManager.UIViewState ShowMapButtonView()
	{
		return UIViewManager.Instance.ShowView<MapViewButtons>(this);
	}
	
	protected override LevelProxy FarthestUnlockedLevel
	{
		get
		{
			return MainProgressionManager.Instance.GetFarthestUnlockedLevelProxy();
		}
	}

	protected override LevelProxy FarthestCompletedLevel
	{
		get
		{
			return MainProgressionManager.Instance.GetFarthestCompletedLevelProxy();
		}
	}

	private void ShowNotificationRewards()
	{
		// Entry point for the notification event; the celebration coroutine runs on the shared
		// fiber pool.
		FiberCtrl.Pool.Run(ShowNotificationRewardsCr(), false);
	}

	private IEnumerator ShowNotificationRewardsCr()
	{
		CelebrationManager celebrationManager = ManagerRepository.Get<CelebrationManager>();
		// Each pending item is queued for celebration under its enum name, with its count.
		foreach (KeyValuePair<RemoteNotificationManager.ReceivedItems, int> item in ManagerRepository.Get<RemoteNotificationManager> ().GetPendingItems ()) {
			celebrationManager.AddRewardForCelebration (item.Key.ToString(), item.Value);
		}
		yield return celebrationManager.ShowCelebrationViewCr (RewardType.NotificationItemsGiven, false);

        // The pending set is read again after the celebration. A gate unlocker still in it unlocks
        // the current gate and plays the unlock progression.
        if (ManagerRepository.Get<RemoteNotificationManager>().GetPendingItems().ContainsKey(RemoteNotificationManager.ReceivedItems.GateUnlocker))
        {
            ManagerRepository.Get<GateManager>().UnlockGate();
            yield return gateHelper.DoUnlockedProgression();
        }

        // Pending items are cleared only after they have been celebrated and applied.
        ManagerRepository.Get<RemoteNotificationManager> ().ClearPendingItems ();
	}

	protected override void OnAndroidBackButton()
	{
		// Back presses are ignored while a transition animation runs; otherwise the app fades back
		// to the intro view.
		if(!TransitionAnimation.Instance.IsRunning)
		{
			UIViewManager.Instance.FadeAndSwitchView<IntroView>();
		}
	}

	private void OnFeatureDeactivated(ActivatedFeatureInstanceData data)
	{
		// Level rush presents are removed when that feature ends, and level dots are redrawn when
		// the hard-levels feature ends.
		if (data.FeatureData.Type == LevelRushManager.FeatureType) {
			LevelRushManager.Provider.DestroyAllPresents ();
		}

        if (data.FeatureData.Type == FeatureManager.GetFeatureHandler<HardLevelsManager>().FeatureType)
        {
            UpdateDots();
        }
	}
		
	private void UserSettingsSyncedHandler(UserSettingsManager mgr)
	{
		UpdateOtherAvatars();
		// Presents are destroyed and respawned after each settings sync.
		LevelRushManager.Provider.DestroyAllPresents ();
		LevelRushManager.SpawnPresentsIfNeeded ();
	}

	protected override void HandleScrollPanelClicked(MapDotBase mapDot)
	{
		FiberCtrl.Pool.Run(HandleScrollPanelClickedCr(mapDot), false);
	}
		
	private IEnumerator HandleScrollPanelClickedCr(MapDotBase mapDot) 
	{  
		// The lives check runs before the lock check, so tapping even a locked dot with no lives
		// opens the out-of-lives flow.
		if (ManagerRepository.Get<UserSettingsManager>().Lives <= 0) {
			// Do out-of-lives-flow! 
			yield return HandleOutOfLives ();

			// If you're out of lives, you cannot enter the level. After seeing the cross promo, you'll be out of lives. So just break out of this 
			if (ManagerRepository.Get<UserSettingsManager>().Lives <= 0) {
				yield break;
			}
		}


        int levelId = mapDot.LevelId;
        LevelProxy proxy = ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>((MapIdentifier)"Main").GetLevel(levelId);

        // Locked dots are ignored silently, without a tap sound.
        if (!mapDot.IsUnlocked)
        {
            yield break;
        }
        Database.Sounds.buttonTap.Play();

        if (proxy.IsGate())
        {
            // Tapping a completed gate has no effect.
            if (!mapDot.IsCompleted)
            {
                UIViewManager.Instance.ShowView<UnlockMoreLevelsView>(levelId);
            }
        }
        else if (proxy.IsLevel())
        {
			// The first level is played through the tutorial instead of the normal game flow.
			if (proxy.Index == 0) {
				StartCoroutine( StartFTUE() );

				yield break;
			}
            StartNewNormalLevelGame(proxy, levelId);

        }
        else
        {
            // Each dot must be either a gate or a level; anything else raises an exception.
            throw new Exception("LevelProxy is neither gate nor level!");
        }
	}

	IEnumerator StartFTUE ()
	{
		// In this case we set the autorotator to orientation to portrait, to avoiding the game from starting 
		// in portrait or landscape in any other levels than the first one
		Screen.autorotateToPortrait = true;
		Screen.autorotateToPortraitUpsideDown = true;
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;

		// Uses a Unity coroutine instead of a fiber; the half-second wait runs before the tutorial
		// manager starts.
		yield return new WaitForSeconds(0.5f);
		ftueManager.Run ();
	}

	// SCROLL CONTROL
	public void RefocusCameraOnLevel(int direction) {
		
		// Moves the focus 40 levels per step in the given direction, clamped to the database
		// range. E.g. from 30 with 120 available levels, +1 gives min(70, 119) = 70 and -1 gives
		// max(-10, 0) = 0.
		int nextlevel = 0;

		if (direction > 0) {
			MainLevelDatabase database = ManagerRepository.Get<LevelDatabaseCollection> ().GetLevelDatabase<MainLevelDatabase> ((MapIdentifier)"Main");
			nextlevel = Mathf.Min (currentlyFocusedLevel + (40 * direction), database.NumberOfAvailableLevels - 1);
		} 
		else {
			nextlevel = Mathf.Max (currentlyFocusedLevel + (40 * direction), 0);
		}
		mapStreamer.FocusCameraOnLevel (nextlevel);
		// Stores the clamped value so the next step continues from where the camera went.
		currentlyFocusedLevel = nextlevel;
	}

	/// <summary>
	/// Animates the stars on the page when a player finish a map. It basically moves the star animation from the result view to the star on the map. 
	/// </summary>
	public IEnumerator AnimateStarsOnMap() {
		// The stars come from a "StarsPivot" object left in the scene. Without it, or without a
		// level dot whose LevelId matches the session's, nothing animates.
		GameObject starsPivot = GameObject.Find ("StarsPivot");
		if (starsPivot == null)
			yield break;

		int starsAchieved = ManagerRepository.Get<LevelSession>().StarsAchieved;
		int dotIndex = ManagerRepository.Get<LevelSession> ().LevelId;
		LevelDot []levelDots =  FindObjectsOfType (typeof(LevelDot)) as LevelDot [];
		LevelDot levelDotTarget = null;

		foreach (LevelDot levelDot in levelDots) {

			if (dotIndex == levelDot.LevelId) {
				levelDotTarget = levelDot;
				break;
			}
		}

		if (levelDotTarget == null)
			yield break;

		// The dot first shows empty slots for every star earned, and these fill one by one as the
		// flying stars land.
		levelDotTarget.UpdateUI ();

		for (int i = 0; i < starsAchieved; i++) {
			levelDotTarget.ShowEmptyStar(i);
		}


		Transform[] stars = new Transform[3];
		// GetChild throws when the pivot has fewer than three children.
		stars[0] = starsPivot.transform.GetChild (0);
		stars[1] = starsPivot.transform.GetChild (1);
		stars[2] = starsPivot.transform.GetChild (2);


		// On a tall screen (aspect below 1), the transition camera is matched to the view camera's
		// size over 0.05 s, and the pivot is scaled by a factor linear in that size. E.g. size 480
		// gives 0.00190476 × 480 + 0.0857143 ≈ 1.0, and smaller sizes shrink the stars.
		if (UIViewManager.Instance.CurrentAspectRatio < 1f) {
			Camera cameraComponent = TransitionAnimation.Instance.TransitionCam;
			float originalOrtographicSizeStarsCamera = cameraComponent.orthographicSize;
			cameraComponent.orthographicSize = ViewCamera.orthographicSize;

			double correctionFactor = 0.00190476f * ViewCamera.orthographicSize + 0.0857143f;
			Vector3 newSize = new Vector3 ((float)correctionFactor,(float)correctionFactor,1f);
			yield return FiberAnimation.Animate (0.05f, delegate(float t) {
				starsPivot.transform.localScale = Vector3.Lerp (Vector3.one,newSize, t);
				cameraComponent.orthographicSize = Mathf.Lerp(originalOrtographicSizeStarsCamera, ViewCamera.orthographicSize, t);

				starsPivot.transform.localPosition = Vector3.Lerp (starsPivot.transform.localPosition, starsPivot.transform.localPosition + (Vector3.down * 10), t);
			});
		}

		for (int i = 0; i < starsAchieved; i++) {

			var animatedStar = stars [i];

			// Unity's bool conversion skips stars that have already been destroyed.
			if (!animatedStar)
				continue;
			
			// Without a "ScrollRoot" object, the remaining stars are not animated and only the
			// pivot is destroyed.
			var scrollRoot = GameObject.Find ("ScrollRoot");
			if (scrollRoot == null) {
				break;
			}
			
			Transform targetTransform =  levelDotTarget.StarsEmpty[i].transform;
			
			// add a wake! 
			GameObject wake = Instantiate (wakeParticle);
			wake.transform.SetParent (animatedStar, false);
			
			// Sound, move, shrink and two full turns (720 degrees) run together over 0.5 s, with
			// the sound delayed 0.2 s into the flight.
			yield return FiberHelper.RunParallel(
			StarSoundDelayed(0.2f, i),
			FiberAnimation.MoveTransform(animatedStar, animatedStar.position, targetTransform.position, Database.Curves.StarsOnLevelDot, 0.5f),
			FiberAnimation.ScaleTransform( animatedStar, animatedStar.localScale, new Vector3(0.19f, 0.19f, 0.19f), Database.Curves.StarsOnLevelDot, 0.5f),
			FiberAnimation.RotateTransform(animatedStar, Vector3.zero, Vector3.forward * 720, null, 0.5f));
			
			
			// The third star adds confetti, matching the extra sound in StarSoundDelayed.
			if (i == 2)
				SingletonAsset<EffectManager>.Instance.SpawnConfettiLevelDot(animatedStar.position, 20);
			
			
			// The flying copy is removed, and the dot's own star slot is switched on in its place.
			Destroy(animatedStar.gameObject);
			levelDotTarget.ActiveStar(i);
		}

		Destroy(starsPivot);
	}



	private void DestroyAllChildren(Transform target) {
		foreach (Transform t in  target) {
			Destroy(t.gameObject);
		}
	}

	private IEnumerator StarSoundDelayed (float delay, int starIndex)
	{
		yield return FiberHelper.Wait (delay);

		// Indexes 0 and 1 each get their own sound; any other index plays the third star sound
		// plus the confetti sound.
		if (starIndex == 0)
			Database.Sounds.resultStar1.Play();
		else if (starIndex == 1)
			Database.Sounds.resultStar2.Play();
		else {
			Database.Sounds.resultStar3.Play();
			Database.Sounds.levelDotConfetti.Play();
		}
	}

}
