/*
 * Runs a daily-quest screen. On load it chooses a ready or not-ready layout. When quests can be
 * played, it builds an ordered list of dot markers, places the player's avatar and friends'
 * avatars on them, and shows one of three panels (play, wait or reward) chosen from the quest
 * manager's state. Each state, movement and purchase sequence runs as a coroutine on its own
 * Fiber, and all of these fibers are terminated when the view disappears. Skip purchases, reward
 * claims and the end of the wait timer change or reread manager state, then set needUpdateUI, so
 * the next Update rebuilds the screen from state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using Synetro;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;

public class DailyQuestView : UIView
{
	/// <summary>
	/// Editor-assigned references. The ready and not-ready pivots are toggled as opposites in
	/// ViewLoad.
	/// </summary>
	public GameObject dialogReadyPivot;
	public GameObject dialogNotReadyPivot;
	public UILabel dialogNotReadyDescription;
	/// <summary>
	/// The children of dotRoot that carry a UIInstantiator become the quest dots. Their GameObject
	/// names must be integers, because InitializeDots parses them for both order and DayId.
	/// </summary>
	public GameObject dotRoot;
	public GameObject playPivot;
	/// <summary>
	/// Only one of these three pivots is active at a time, as set by PlayStateCr, WaitStateCr or
	/// RewardStateCr.
	/// </summary>
	public GameObject waitPivot;
	public GameObject rewardPivot;
	public UILabel skipPlayingPrice;
	public UILabel skipPlayingText;
	public UILabel skipWaitingPrice;
	public UILabel skipWaitingText;
	public GameObject chestRewardPivot;
	public UISprite chestRewardDarkOverlay;
	public GameObject chestRewardShimmer;
	public UILabel waitTimer;
	public UILabel daysLeft;
	public DailyQuestFriendAvatar friendAvatarTemplate;
	public MapAvatar avatar;
	public GameObject closeButton;
	public CoinAnimation coinAnimationPrefab;
	public Transform coinSpawnPos;

	private int avatarPositionQuestNumber;
	/// <summary>
	/// Set by coroutines when they finish, and consumed by Update. The UI rebuild therefore happens
	/// on a later frame and not inside the coroutine that requested it.
	/// </summary>
	private bool needUpdateUI = false;
	/// <summary>
	/// While this is true, BuyOneSkip ignores every skip request.
	/// </summary>
	private bool awardedBonusStar = false;
	private CurrencyOverlay currencyOverlay;
	/// <summary>
	/// The last dot tapped. DotClicked hides its info dialog when a different dot is tapped.
	/// </summary>
	private DailyQuestDot dotClicked;
	private CloudClient cloudClient;
	private DailyQuestManager dailyQuestManager;
	/// <summary>
	/// Runs CrossOutDots followed by AnimateFriends.
	/// </summary>
	private Fiber friendsAndCrossesFiber = new Fiber();
	private List<DailyQuestFriendAvatar> friendAvatars = new List<DailyQuestFriendAvatar>();
	/// <summary>
	/// Sorted by numeric name, so a list index equals a day index. The completed quest number is
	/// used directly as an index into this list.
	/// </summary>
	private List<DailyQuestDot> dots = new List<DailyQuestDot>();
	/// <summary>
	/// Runs the coroutine for the current state (play, wait or reward).
	/// </summary>
	private Fiber logicFiber = new Fiber();
	private Fiber avatarFiber = new Fiber();
	private Fiber crossOutFiber = new Fiber();
	/// <summary>
	/// Runs skip purchases and reward claims. ButtonClaimRewardClicked refuses to start a claim
	/// while this fiber is still running.
	/// </summary>
	private Fiber coinAnimationFiber = new Fiber();
	/// <summary>
	/// Used as the duration of both the chest fade-in and the chest fade-out.
	/// </summary>
	private const float REWARD_FADE_IN_DURATION = 1.4f;
	private const float REWARD_OVERLAY_ALPHA = 0.5f;
	private const float CHEST_SCALE = 3.0f;

	/// <summary>
	/// Fetched from ConfigurationManager on every access.
	/// </summary>
	private DailyQuestConfig DailyQuestConfig { get { return ConfigurationManager.Get<DailyQuestConfig>(); } }

	/// <summary>
	/// Opening the view clears the ready-to-play badge. It then initialises only the layout that
	/// matches the current readiness.
	/// </summary>
	protected override void ViewLoad(object[] parameters)
	{
		cloudClient = ManagerRepository.Get<CloudClient>();
		dailyQuestManager = ManagerRepository.Get<DailyQuestManager>();
		var badgeManager = ManagerRepository.Get<BadgeManager>();

		badgeManager.ClearBadge(BadgeManager.DAILY_QUESTLEVEL_READY_TO_PLAY);

		chestRewardDarkOverlay.gameObject.SetActive(false);

		dialogReadyPivot.SetActive(dailyQuestManager.IsReadyToPlay());
		dialogNotReadyPivot.SetActive(!dailyQuestManager.IsReadyToPlay());

		if (dailyQuestManager.IsReadyToPlay()) {
			InitializeReadyView();
		} else {
			InitializeNotReadyView();
		}
	}

	private void InitializeNotReadyView()
	{
		// The text names the level after the required one. For example, if
		// LevelRequiredForDailyQuests is level X, the message asks the player to unlock the level
		// that follows X.
		var mainLevelDB = ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<MainLevelDatabase>("Main");
		var level = mainLevelDB.GetLevel(ManagerRepository.Get<ConfigurationManager>().GetConfig<DailyQuestConfig>().LevelRequiredForDailyQuests);
		string displayNameForLevelRequired = level.NextLevel.DisplayName;

		dialogNotReadyDescription.text = string.Format(L.Get("Unlock level {0} to start playing daily quests and win great prizes!"), displayNameForLevelRequired);
	}

	private void InitializeReadyView()
	{
		InitializeDots();
		skipPlayingText.text = L.Get("Skip");
		// Both skip buttons show the same configured price. PurchaseOneSkip charges this price for
		// either skip type.
		skipPlayingPrice.text = DailyQuestConfig.DailyQuestSkipPrice.ToString();

		skipWaitingText.text = L.Get("Play now");
		skipWaitingPrice.text = DailyQuestConfig.DailyQuestSkipPrice.ToString();
	}

	/// <summary>
	/// Friends are set up before UpdateUIFromState, because that call starts AnimateFriends over
	/// the friendAvatars list. Passing true means a pending reward is claimed automatically, not
	/// through the claim button.
	/// </summary>
	protected override void ViewWillAppear()
	{
		if (dailyQuestManager.IsReadyToPlay()) {
			dailyQuestManager.ResetIfFirstTime();

			currencyOverlay = ObtainOverlay<CurrencyOverlay>();

			SetupFriends();
			UpdateUIFromState(true);

			var dataProvider = new MapAvatarDataProvider(cloudClient, ManagerRepository.Get<VipManager>());
			avatar.Initialize(dataProvider, cloudClient.CachedMe);
		}
	}

	protected override void ViewWillDisappear()
	{
		// Stops every state, movement and purchase coroutine before the badge state is evaluated
		// and the manager syncs.
		logicFiber.Terminate();
		avatarFiber.Terminate();
		crossOutFiber.Terminate();
		coinAnimationFiber.Terminate();

		dailyQuestManager.EvaluateBadgeNotificationState();

		if (friendsAndCrossesFiber != null) {
			friendsAndCrossesFiber.Terminate();
		}
		dailyQuestManager.PerformSyncIfNeeded();
	}

	protected override void ViewGotFocus()
	{
		if (currencyOverlay != null) {
			// The handler opens the shop with MapView as its analytics location. ViewLostFocus
			// clears it, so the overlay cannot reach this view while it lacks focus.
			currencyOverlay.OnCoinButtonClicked = () => {
				var analyticsData = new CoinShopDataForAnalytics {
					location = CoinShopLaunchLocation.MapView,
					levelId = -1,
					isGateLevel = false
				};

				UIViewManager.Instance.ShowView<ShopView>(0, analyticsData);
			};
		}
	}

	protected override void ViewLostFocus()
	{
		if (currencyOverlay != null) {
			currencyOverlay.OnCoinButtonClicked = null;
		}
	}

	void Update()
	{
		if (needUpdateUI == true) {
			UpdateUIFromState();
			needUpdateUI = false;
		}
	}

	/// <summary>
	/// The reset check runs first, so every query after it sees the new day. The close button is
	/// hidden while a reward is pending, so the player must claim it. Example: on first appearance
	/// with a pending reward, RewardStateCr(true) claims it automatically. Otherwise friends and
	/// crosses animate, and the wait or play panel is shown.
	/// </summary>
	void UpdateUIFromState(bool firstTime = false)
	{
		dailyQuestManager.EvaluateIfTimeToReset();

		UpdateDotsUI();

		daysLeft.text = string.Format(L.Get("{0} days left"), dailyQuestManager.GetDaysLeft());

		UpdateAvatar();

		closeButton.SetActive(!dailyQuestManager.HasPendingReward());

		if (dailyQuestManager.HasPendingReward()) {
			logicFiber.Start(RewardStateCr(firstTime));
		} else if (dailyQuestManager.HasQuestBeenCompletedToday()) {
			friendsAndCrossesFiber.Start(UpdateFriendsAndCrosses());
			logicFiber.Start(WaitStateCr());
		} else {
			friendsAndCrossesFiber.Start(UpdateFriendsAndCrosses());
			logicFiber.Start(PlayStateCr());
		}
	}

	private void DebugLog(string caller, string info = "")
	{
	}

	private void InitializeDots()
	{
		// Sorting is numeric, so "10" comes after "9", unlike string order. int.Parse throws a
		// FormatException if any name is not an integer.
		List<UIInstantiator> dotInstantiatorList = new List<UIInstantiator>(dotRoot.GetComponentsInChildren<UIInstantiator>());

		dotInstantiatorList.Sort(
			(UIInstantiator a, UIInstantiator b) => {
				int dotNum0 = int.Parse(a.gameObject.name);
				int dotNum1 = int.Parse(b.gameObject.name);
				if (dotNum0 < dotNum1) {
					return -1;
				} else if (dotNum0 > dotNum1) {
					return 1;
				} else {
					return 0;
				}
			}
		);

		// Cleared so that running initialisation again does not duplicate dots.
		dots.Clear();

		foreach (UIInstantiator uiInstantiator in dotInstantiatorList) {
			DailyQuestDot dot = uiInstantiator.GetInstance<DailyQuestDot>();
			dot.DayId = int.Parse(uiInstantiator.gameObject.name);
			// Every dot's button is pointed at this GameObject with the method name DotClicked.
			dot.GetButton().receiver = gameObject;
			dot.GetButton().methodName = "DotClicked";
			dots.Add(dot);
		}
	}

	private void UpdateAvatarPortrait()
	{
		if (ManagerRepository.Get<FacebookClient>().IsSessionValid) {
			avatar.UpdatePortrait();
		}
	}

	private void UpdateAvatar(bool moveAnimation = true)
	{
		UpdateAvatarPortrait();

		avatarFiber.Start(UpdateAvatarPosition(moveAnimation));
	}

	public IEnumerator UpdateAvatarPosition(bool moveAnimation)
	{
		// Registers EnableInput as the fiber's exit action before input is disabled. Input
		// therefore comes back on every path out, including the early yield break.
		yield return new Fiber.OnExit(UICamera.EnableInput);
		UICamera.DisableInput();

		int activeDotId = dailyQuestManager.GetCompletedQuestNumber();

		// An out-of-range completed quest number leaves the avatar where it is.
		if (activeDotId < 0 || activeDotId >= dots.Count) {
			yield break;
		}

		Vector3 targetPos = dots[activeDotId].transform.position;

		if (moveAnimation) {
			Vector3 currentPos = avatar.transform.position;
			// Slides the avatar to its target dot over one second.
			yield return FiberAnimation.MoveTransform(avatar.transform, currentPos, targetPos, Database.Curves.viewSlideIn, 1.0f);
		} else {
			avatar.transform.position = targetPos;
		}
	}

	public void UpdateDotsUI()
	{
		foreach (DailyQuestDot dot in dots) {
			DailyQuestInfo dailyQuestInfo = dailyQuestManager.GetDailyQuestInfo(dot.DayId);
			bool isDayUnlocked = dailyQuestManager.IsDayUnlocked(dot.DayId);
			bool showQuestAsAvailable = dailyQuestManager.ShouldViewShowQuestAsAvailable(dot.DayId);
			dot.UpdateUI(dailyQuestInfo.VisualType, isDayUnlocked, showQuestAsAvailable);
		}

		// After every dot is refreshed, only the active dot keeps pulsing.
		EnablePulsatorOnActiveDot(true);
	}

	private IEnumerator UpdateFriendsAndCrosses()
	{
		yield return CrossOutDots();

		yield return AnimateFriends();
	}

	private void EnablePulsatorOnActiveDot(bool enable)
	{
		foreach (DailyQuestDot dot in dots) {
			ScalePulsator pulsator = dot.GetComponentInChildren<ScalePulsator>();

			// GetActiveDot is evaluated again for each dot. Every dot needs a ScalePulsator child,
			// or this line dereferences null.
			pulsator.enabled = enable && dot == GetActiveDot();
			// Resets the scale so a dot whose pulsator is disabled does not stay frozen mid-pulse.
			pulsator.transform.localScale = Vector3.one;
		}
	}

	private DailyQuestDot GetActiveDot()
	{
		// Has no range check, so the completed quest number must lie between 0 and dots.Count - 1.
		return dots[dailyQuestManager.GetCompletedQuestNumber()];
	}

	private void SetupFriends()
	{
		var facebookClient = ManagerRepository.Get<FacebookClient>();

		// Friends are shown only with a valid Facebook session and a cached friends list.
		if (!facebookClient.IsSessionValid) {
			return;
		}

		var friends = cloudClient.CachedFriends;

		if (friends == null) {
			return;
		}

		var friendsCompletedQuestDict = GetFriendsCompletedQuest(friends);

		foreach (var friendCompletedQuest in friendsCompletedQuestDict) {
			var friendAvatar = Instantiate(friendAvatarTemplate);

			// Shares the player avatar's parent and layer, so friends render in the same space.
			friendAvatar.transform.parent = avatar.transform.parent;

			friendAvatar.gameObject.SetLayerRecursively(gameObject.layer);

			friendAvatar.portrait.Load(facebookClient, friendCompletedQuest.Key, null);
			friendAvatar.vipCrown.gameObject.SetActive(IsFriendVIP(friendCompletedQuest.Key, friends));

			// GetAvatarNodeLocation sets z to the player avatar's z. Friends therefore sit 4 units
			// further toward negative z than the player avatar.
			Vector3 adjustZTo = new Vector3(0f, 0f, -4f);

			int questNumber = friendCompletedQuest.Value;
			// Example: a friend at quest 3 who has progressed starts at node 2 and is queued to
			// move to node 3. At quest 0, both nodes clamp to 0.
			int questNumberMinusOne = Mathf.Max(0, questNumber - 1);

			if (HasFriendProgressed(friendCompletedQuest)) {
				friendAvatar.transform.position = GetAvatarNodeLocation(questNumberMinusOne) + adjustZTo;
				friendAvatar.nextPos = GetAvatarNodeLocation(questNumber) + adjustZTo;
				friendAvatar.shouldMoveToNext = true;
			} else {
				friendAvatar.transform.position = GetAvatarNodeLocation(questNumber) + adjustZTo;
				friendAvatar.shouldMoveToNext = false;
			}

			friendAvatars.Add(friendAvatar);
		}

		// Saved so that the next opening can compare against these values in HasFriendProgressed.
		dailyQuestManager.PersistedFriendsCompletedQuest = friendsCompletedQuestDict;
	}

	private bool IsFriendVIP(string facebookId, List<CloudUser> friends)
	{
		// Linear scan of the friends list. It returns false when no friend with settings matches
		// the id.
		foreach (var friend in friends) {
			var friendSettings = cloudClient.GetSettingsForCloudUser(friend);
			if (friendSettings != null && friend.FacebookId == facebookId) {
				return friendSettings.UserIsVip;
			}
		}
		return false;
	}

	private IEnumerator AnimateFriends()
	{
		yield return new Fiber.OnExit(UICamera.EnableInput);
		UICamera.DisableInput();

		float waitTime = 0.0f;

		foreach (DailyQuestFriendAvatar friendAvatar in friendAvatars) {
			if (friendAvatar.shouldMoveToNext) {
				// Staggers the moves. Three moving friends get delays of 0.8, 1.6 and 2.4 seconds,
				// and the fiber then waits 3.2 seconds.
				waitTime += 0.8f;
				friendAvatar.MoveAvatar(waitTime, currencyOverlay);
				friendAvatar.shouldMoveToNext = false;
			}
		}

		if (waitTime > 0.0f) {
			yield return FiberHelper.Wait(waitTime + 0.8f);
		}

		UICamera.EnableInput();
	}

	private Dictionary<string, int> GetFriendsCompletedQuest(List<CloudUser> friends)
	{
		var completedQuests = new Dictionary<string, int>();
		foreach (var friend in friends) {
			var friendSettings = cloudClient.GetSettingsForCloudUser(friend);
			if (friendSettings != null) {
				// Dictionary.Add throws if two friends share a FacebookId. Friends without
				// settings are skipped.
				completedQuests.Add(friend.FacebookId, friendSettings.CompletedQuestNumber);
			}
		}
		return completedQuests;
	}

	private bool HasFriendProgressed(KeyValuePair<string, int> friendCompletedQuest)
	{
		// A friend who has not been seen before counts as progressed only if their value is
		// nonzero. A known friend counts as progressed on any change, including a drop such as 5
		// to 0.
		if (!dailyQuestManager.PersistedFriendsCompletedQuest.ContainsKey(friendCompletedQuest.Key)) {
			return friendCompletedQuest.Value != 0;
		}

		return dailyQuestManager.PersistedFriendsCompletedQuest[friendCompletedQuest.Key] != friendCompletedQuest.Value;
	}

	private Vector3 GetAvatarNodeLocation(int dayIndex)
	{
		// Negative indexes clamp to 0, and indexes past the end wrap to 0. Example: with 7 dots,
		// index 7 maps to dot 0.
		dayIndex = Mathf.Max(0, dayIndex);

		if (dayIndex >= dots.Count) {
			dayIndex = 0;
		}

		Vector3 pos = dots[dayIndex].GetAvatarLocation();

		pos.z = avatar.transform.position.z;
		return pos;
	}

	private void DotClicked(UIEvent e)
	{
		var tappedDot = e.sender.GetComponent<DailyQuestDot>();

		if (dotClicked != null && dotClicked != tappedDot) {
			dotClicked.HideInfoDialog();
		}

		dotClicked = tappedDot;

		// The info dialog opens only for days that are still locked. Taps on unlocked days do
		// nothing further.
		if (dailyQuestManager.IsDayUnlocked(dotClicked.DayId)) {
			return;
		}

		dotClicked.ShowInfoDialog();
	}

	private void ButtonCloseClicked(UIEvent e)
	{
		// Clears the playing flag and resets the overlay's display info to an empty sprite name
		// before closing.
		dailyQuestManager.PlayingDailyQuest = false;

		if (currencyOverlay != null) {
			currencyOverlay.PrepareDisplayInfo(string.Empty);
		}
		Close(0);
	}

	private void ButtonPlayClicked(UIEvent e)
	{
		dailyQuestManager.PlayQuestLevel();
	}

	private void ButtonSkipWaitingClicked(UIEvent e)
	{
		BuyOneSkip(SkipType.SkipWaiting);
	}

	private void ButtonSkipPlayingClicked(UIEvent e)
	{
		BuyOneSkip(SkipType.SkipPlaying);
	}

	public void SkipQuest()
	{
		// Requests both skip types in turn through BuyOneSkip.
		BuyOneSkip(SkipType.SkipWaiting);
		BuyOneSkip(SkipType.SkipPlaying);
	}

	private void BuyOneSkip(SkipType skipType)
	{
		if (awardedBonusStar) {
			return;
		}

		coinAnimationFiber.Start(PurchaseOneSkip(skipType));
	}

	private void ButtonClaimRewardClicked(UIEvent e)
	{
		// Ignores taps while a purchase or claim is still animating on this fiber.
		if (!coinAnimationFiber.IsTerminated) {
			return;
		}

		if (dailyQuestManager.HasPendingReward()) {
			coinAnimationFiber.Start(ClaimRewardCr());
		}
	}

	private IEnumerator ClaimRewardFadeInCelebration(bool showChestCelebration)
	{
		if (!showChestCelebration) {
			yield break;
		}

		// Activates the shimmer only after the chest arrives, and starts the overlay fully
		// transparent.
		chestRewardPivot.SetActive(true);
		chestRewardShimmer.SetActive(false);
		chestRewardDarkOverlay.Alpha = 0f;
		chestRewardDarkOverlay.gameObject.SetActive(true);

		var dot = GetActiveDot();
		var chestPos0 = dot.transform.parent.position;
		// The chest moves 5 units toward negative z from the overlay, so it renders in front of
		// the darkened background.
		var chestPos1 = chestRewardDarkOverlay.transform.position + Vector3.back * 5f;
		var chestScale0 = dot.transform.localScale;
		var chestScale1 = dot.transform.localScale * CHEST_SCALE;

		yield return FiberHelper.RunParallel(
			FiberAnimation.MoveTransform(dot.transform, chestPos0, chestPos1, Database.Curves.viewSlideIn, REWARD_FADE_IN_DURATION),
			FiberAnimation.ScaleTransform(dot.transform, chestScale0, chestScale1, Database.Curves.viewSlideIn, REWARD_FADE_IN_DURATION),
			FiberAnimation.Animate(REWARD_FADE_IN_DURATION, Database.Curves.viewSlideIn, progress => {
				// The overlay darkens in step with the move. Example: at progress 0.5, alpha is
				// 0.25.
				chestRewardDarkOverlay.Alpha = REWARD_OVERLAY_ALPHA * progress;
			})
		);

		DailyQuestInfo info = dailyQuestManager.GetActiveDailyQuestInfo();
		chestRewardShimmer.SetActive(true);
		Database.Sounds.ChestOpen.Play();
		yield return dot.ChestOpenAnimation(info.VisualType);
	}

	private IEnumerator ClaimRewardFadeOutCelebration(bool showChestCelebration)
	{
		if (!showChestCelebration) {
			yield break;
		}

		DailyQuestInfo info = dailyQuestManager.GetActiveDailyQuestInfo();

		var dot = GetActiveDot();

		// Closes the chest first, then animates it back to its parent's position.
		dot.ChestCloseEmptyAnimation(info.VisualType);
		chestRewardShimmer.SetActive(false);

	    var chestPos0 = dot.transform.position;
		var chestPos1 = dot.transform.parent.position;
		var chestScale0 = Vector3.one;
		var chestScale1 = dot.transform.localScale;

		yield return FiberHelper.RunParallel(
			FiberAnimation.MoveTransform(dot.transform, chestPos0, chestPos1, Database.Curves.viewSlideOut, REWARD_FADE_IN_DURATION),
			FiberAnimation.ScaleTransform(dot.transform, chestScale1, chestScale0, Database.Curves.viewSlideOut, REWARD_FADE_IN_DURATION),
			FiberAnimation.Animate(REWARD_FADE_IN_DURATION, Database.Curves.viewSlideOut, progress => {
				chestRewardDarkOverlay.Alpha = REWARD_OVERLAY_ALPHA * (1 - progress);
			})
		);

		chestRewardPivot.SetActive(false);
		chestRewardDarkOverlay.gameObject.SetActive(false);
	}

	private IEnumerator ClaimRewardAnimateCoins(bool showChestCelebration)
	{
		var dot = GetActiveDot();
		// Coin sprites start at the chest or at the coin marker, depending on whether the chest
		// celebration is shown.
		var posBegin = showChestCelebration ? dot.GetChestRewardPosition() : dot.GetCoinRewardPosition();
		var posEnd = currencyOverlay.icon.transform.position;
		const float coinScale = 0.75f;
		var scaleBegin = new Vector3(coinScale, coinScale, 1f);
		var scaleEnd = new Vector3(coinScale, coinScale, 1f);

		DailyQuestInfo info = dailyQuestManager.GetActiveDailyQuestInfo();

		if (info.Coins > 0) {
			StartCoroutine(PlayClaimSound());
			// At most five coin sprites fly, whatever the amount. Example: 120 coins animate 5
			// sprites, and 3 coins animate 3. The full amount is credited afterwards.
			yield return AnimateCoins(Mathf.Clamp(info.Coins, 0, 5), posBegin, posEnd, scaleBegin, scaleEnd);
		}

		// Overlay refreshing is paused while coins are added, and resumed on both exit paths
		// below.
		currencyOverlay.PauseRefreshingCoins(true);
		ManagerRepository.Get<UserSettingsManager>().AddCoins(info.Coins, "DailyQuest|Reward");

		if (info.Booster != StartBoosterType.None) {
			// The booster is credited before its icon is animated. The ticket below is credited
			// after its pause.
			ManagerRepository.Get<BoostManager>().AddBooster(info.Booster, 1);
			yield return FiberHelper.Wait(0.3f);
			var boosterIconName = Database.BoosterDatabase.GetStartBoosterInfo(info.Booster).spriteName;
			if (currencyOverlay != null) {
				currencyOverlay.PrepareDisplayInfo(boosterIconName);
			}
			yield return AnimateCoins(1, posBegin, posEnd, scaleBegin, scaleEnd, boosterIconName);
		}

		if (info.Ticket != TournamentRank.None) {
			yield return FiberHelper.Wait(0.3f);
			ManagerRepository.Get<TournamentManager>().AddTicketsToUser(info.Ticket, 1);
			var ticketIconName = "Ticket" + info.Ticket;
			yield return AnimateCoins(1, posBegin, posEnd, scaleBegin, scaleEnd, ticketIconName);

			// The ticket view is shown only when the player's farthest unlocked level is below the
			// tournament requirement.
			if (MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber() < ConfigurationManager.Get<TournamentConfig>().LevelNrRequiredForTournament) {
				UIViewManager.Instance.ShowView<TicketEarnedView>(info.Ticket);
			}
		}

		var starsToGive = 1;
		if (starsToGive > 0 && showChestCelebration) {
			currencyOverlay.PauseRefreshingCoins(false);
			yield break;
		}

		currencyOverlay.PauseRefreshingCoins(false);
	}

	private IEnumerator PlayClaimSound()
	{
		// Started with StartCoroutine and not on a fiber, so terminating the view's fibers does
		// not cancel it.
		yield return new WaitForSeconds(0.3f);
		Database.Sounds.itemReceived.Play();
	}

	public IEnumerator ClaimRewardCr()
	{
		// Input is re-enabled when the claim fiber exits, even if it is terminated partway
		// through.
		yield return new Fiber.OnExit(() => UICamera.EnableInput());

		DailyQuestInfo info = dailyQuestManager.GetActiveDailyQuestInfo();
		bool showChestCelebration = dailyQuestManager.IsChest(info.VisualType);

		UICamera.DisableInput();

		EnablePulsatorOnActiveDot(false);

		yield return ClaimRewardFadeInCelebration(showChestCelebration);
		yield return ClaimRewardAnimateCoins(showChestCelebration);
		yield return ClaimRewardFadeOutCelebration(showChestCelebration);

		// The pending reward is consumed only after all three animation phases finish.
		// needUpdateUI then moves the view to its next state.
		dailyQuestManager.ConsumePendingReward();

		var analyticsData = new CoinShopDataForAnalytics {
			location = CoinShopLaunchLocation.DailyQuestView,
			levelId = dailyQuestManager.GetActiveQuestNumberForAnalytics(),
			isGateLevel = false
		};

		Analytics.Instance.LogCoinsReceived(
			analyticsData,
			info.Coins,
			"daily quest completed"
		);
		needUpdateUI = true;
	}

	private IEnumerator CrossOutDots()
	{
		// Nothing happens unless new quests have become unavailable since the last saved count.
		var nCrossOut = dailyQuestManager.GetNewNumberOfUnavailableQuests();

		if (nCrossOut <= 0) {
			yield break;
		}

		yield return FiberHelper.Wait(0.5f);

		yield return UIViewManager.Instance.ShowView<DailyQuestInfoDaysView>().WaitForClose();

		var animateBeginIdx = dailyQuestManager.GetFurthestAvailableQuest();
		// Both bounds are read before SaveNumberOfUnavailableQuests overwrites the old count.
		// Example: with 7 dots, furthest available 4 and last unavailable count 1, the end is 6,
		// and dots 5 then 4 are crossed out at 0.3-second intervals.
		var animateEndIdx = dots.Count - dailyQuestManager.GetLastNumberOfUnavailableQuests();

		dailyQuestManager.SaveNumberOfUnavailableQuests();

		// Animate from right to left
		for (int i = dots.Count - 1; i >= 0; --i) {
			if (i >= animateBeginIdx && i < animateEndIdx) {
				DailyQuestDot dot = dots[i];
				dot.CrossOut();
				yield return FiberHelper.Wait(0.3f);
			}
		}
	}

	private IEnumerator PlayStateCr()
	{
		playPivot.SetActive(true);
		waitPivot.SetActive(false);
		rewardPivot.SetActive(false);
		yield return null;
	}

	private IEnumerator WaitStateCr()
	{
		playPivot.SetActive(false);
		waitPivot.SetActive(true);
		rewardPivot.SetActive(false);

		// Refreshes the timer label every frame until the day ends. needUpdateUI then lets
		// UpdateUIFromState evaluate the reset.
		while (dailyQuestManager.GetSecondsLeftToday() > 0) {
			waitTimer.text = dailyQuestManager.GetSecondsLeftTodayStr();
			yield return null;
		}

		needUpdateUI = true;
	}

	private IEnumerator RewardStateCr(bool automaticReward)
	{
		playPivot.SetActive(false);
		waitPivot.SetActive(false);
		// An automatic claim hides the claim panel, waits half a second, and runs the same claim
		// sequence as the button.
		rewardPivot.SetActive(!automaticReward);

		if (automaticReward) {
			yield return FiberHelper.Wait(0.5f);
			yield return ClaimRewardCr();
		}
	}

	IEnumerator AnimateCoins(int numCoins, Vector3 posBegin, Vector3 posEnd, Vector3 scaleBegin, Vector3 scaleEnd, string useCustomSpriteFile = "")
	{
		yield return new Fiber.OnExit(UICamera.EnableInput);
		UICamera.DisableInput();

		// Moves both endpoints 5 units toward negative z, so the sprites render in front of the
		// view.
		posBegin += Vector3.back * 5f;
		posEnd += Vector3.back * 5f;

		if (currencyOverlay != null) {
			currencyOverlay.PrepareDisplayInfo(useCustomSpriteFile);
		}

		for (int i = 0; i < numCoins; i++) {
			CoinAnimation coin = Instantiate(coinAnimationPrefab);
			coin.gameObject.SetLayerRecursively(gameObject.layer);

			// A custom sprite name swaps the coin image for that icon, fitted to its aspect. The
			// overlay is then told not to update its coin text.
			if (!string.IsNullOrEmpty(useCustomSpriteFile)) {
				UISprite sprite = coin.GetComponentInChildren<UISprite>();
				sprite.SpriteName = useCustomSpriteFile;
				sprite.CorrectAspect(AspectCorrection.Fit);
			}
			coin.StartAnimation(posBegin, posEnd, scaleBegin, scaleEnd);
			// Example: five sprites spawn over about 0.5 seconds. The fiber then waits 0.1
			// seconds, the overlay animation and a further 0.1 seconds.
			yield return FiberHelper.Wait(0.1f);
		}

		yield return FiberHelper.Wait(0.1f);

		bool updateCoinText = string.IsNullOrEmpty(useCustomSpriteFile);
		if (currencyOverlay != null) {
			currencyOverlay.AnimateCoins(updateCoinText);
			yield return currencyOverlay.WaitForAnimationToComplete();
		}
		yield return FiberHelper.Wait(0.1f);
	}

	/// <summary>
	/// Guards against overlapping purchases. PurchaseOneSkip sets it, and its exit action clears
	/// it.
	/// </summary>
	bool processingPurchase = false;

	private IEnumerator PurchaseOneSkip(SkipType skipType)
	{
		if (processingPurchase) {
			yield break;
		}

		// Registered before the flag is set, so the flag is cleared however the coroutine ends.
		yield return new Fiber.OnExit(() => processingPurchase = false);
		processingPurchase = true;

		var analyticsData = new CoinShopDataForAnalytics {
			location = CoinShopLaunchLocation.DailyQuestView,
			levelId = dailyQuestManager.GetActiveQuestNumberForAnalytics(),
			isGateLevel = false
		};

		var price = DailyQuestConfig.DailyQuestSkipPrice;
		if (!ManagerRepository.Get<UserSettingsManager>().HasEnoughCoins(price)) {
			currencyOverlay.PauseRefreshingCoins(true);
			// Opens the shop asking for the shortfall. Example: a price of 50 with 20 coins owned
			// requests 30.
			var coinsNeeded = price - ManagerRepository.Get<UserSettingsManager>().GetCoins();
			yield return UIViewManager.Instance.ShowView<ShopView>(coinsNeeded, analyticsData).WaitForClose();
		}

		// Rechecked after the shop closes. If coins are still short, nothing is charged and no
		// skip is applied.
		if (ManagerRepository.Get<UserSettingsManager>().HasEnoughCoins(price)) {
			ManagerRepository.Get<UserSettingsManager>().SubCoins(price, "DailyQuest|SkipPurchase");

			UICamera.DisableInput();

			var posBegin = currencyOverlay.icon.transform.position;
			var posEnd = coinSpawnPos.position;
			var scaleBegin = new Vector3(1.0f, 1.0f, 1.0f);
			var scaleEnd = new Vector3(0.5f, 0.5f, 1.0f);

			// Five coins fly from the overlay icon to coinSpawnPos, shrinking from full scale to
			// half.
			yield return AnimateCoins(5, posBegin, posEnd, scaleBegin, scaleEnd);

			UICamera.EnableInput();

			Analytics.Instance.LogCoinsUsed(
				analyticsData,
				price,
				"skip daily quest"
			);

			// The manager state changes only after the charge and its animation. needUpdateUI then
			// rebuilds the UI for the new state.
			if (skipType == SkipType.SkipPlaying) {
				dailyQuestManager.SkipPlaying();
				needUpdateUI = true;
			} else if (skipType == SkipType.SkipWaiting) {
				dailyQuestManager.SkipWaiting();
				needUpdateUI = true;
			}
		}

		currencyOverlay.PauseRefreshingCoins(false);
	}

	// Inner types

	private enum SkipType
	{
		/// <summary>
		/// Selects which DailyQuestManager method PurchaseOneSkip calls after it has charged the
		/// price.
		/// </summary>
		SkipWaiting,
		SkipPlaying
	}
}
