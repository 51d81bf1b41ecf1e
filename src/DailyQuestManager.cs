/*
 * Runs a ladder of 25 daily quests counted in days from StartDayId: solving a quest level sets a
 * pending reward, and claiming that reward advances the completed count. All progress lives in a
 * PersistableState held by UserSettingsManager; each change is followed by Save, which flags a
 * sync that PerformSyncIfNeeded carries out later. The ladder resets once 25 days pass or all 25
 * quests are done, and a first run grants a head start of three quests. The manager also decides
 * when to show the unlock celebration, when to badge the quest button, and which quests the view
 * shows as out of reach.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using Synetro;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;

public class DailyQuestManager : MapPopupManager.IMapPopup
{
	#region Private Properties
	/// <summary>
	/// Set by Save and cleared by PerformSyncIfNeeded, so several saves between checks lead to a
	/// single sync.
	/// </summary>
	private bool needSync = false;

	/// <summary>
	/// Runs the GiveHeadStart coroutine started by ResetIfFirstTime.
	/// </summary>
	private Fiber headStartFiber = new Fiber();
	
	private readonly ConfigurationManager configurationManager;
	private readonly CurrencySystemManager currencySystemManager;
	private readonly BadgeManager badgeManager;
	private readonly CelebrationManager celebrationManager;
	private readonly GameEventManager gameEventManager;
	private readonly UserSettingsManager userSettingsManager;
	private readonly LevelDatabaseCollection levelDatabaseCollection;

	/// <summary>
	/// The ready state seen by the last EvaluateBadgeNotificationState call, so the badge is set
	/// only when that state turns from false to true.
	/// </summary>
	private bool wasReadyToPlay = false;
	/// <summary>
	/// Marks both "no quest finished on any day" in LastCompletedQuestDayId and "ladder never
	/// started" in StartDayId.
	/// </summary>
	private const int NO_QUESTS_COMPLETED_DAY_ID = -1;
	/// <summary>
	/// Length of the ladder in quests and in days; IsInUse also requires the config to have exactly
	/// this many day items.
	/// </summary>
	private const int TOTAL_DAILY_QUESTS = 25;
	#endregion

	public DailyQuestManager(ConfigurationManager configurationManager,
		CurrencySystemManager currencySystemManager,
		BadgeManager badgeManager,
		CelebrationManager celebrationManager,
		GameEventManager gameEventManager,
		LevelDatabaseCollection levelDatabaseCollection,
		UserSettingsManager userSettingsManager) 
	{
		this.configurationManager = configurationManager;
		this.currencySystemManager = currencySystemManager;
		this.badgeManager = badgeManager;
		this.celebrationManager = celebrationManager;
		this.gameEventManager = gameEventManager;
		this.levelDatabaseCollection = levelDatabaseCollection;
		this.userSettingsManager = userSettingsManager;

		// The subscription goes through ManagerRepository, not through the injected
		// gameEventManager.
		ManagerRepository.Get<GameEventManager>().OnGameEvent += HandleGameEvent;
		MapPopupManager.Instance.RegisterPopupObject(this);
		levelDatabaseCollection.RegisterLevelDatabaseListener("Daily");
	}

	public event Action<bool> DailyQuestsReset;

	public bool PlayingDailyQuest { get; set; }

	/// <summary>
	/// Kept in player prefs outside PersistableState, so ResetDailyQuests leaves it set and the
	/// unlock popup is not shown again.
	/// </summary>
	bool IsDailyQuestUnlocked
	{
		get 
		{ 
			return SynetroPlayerPrefs.GetBool("DailyQuestUnlocked", false);
		}
		set
		{
			SynetroPlayerPrefs.SetBool("DailyQuestUnlocked", value);
		}
	}

	#region MapPopup stuff
	public void TryShowPopup(int unlockedLevelIndex, MapPopupManager.PopupFlow popupFlow)
	{
		if(ShouldShowPopup(unlockedLevelIndex))
		{
			popupFlow.AddPopup(ShowPopup());
		}
	}	
	
	IEnumerator ShowPopup()
	{
		// Set before the celebration, so ShouldShowPopup returns false from here on and the popup
		// cannot be queued twice.
		IsDailyQuestUnlocked = true;
		yield return celebrationManager.ShowCelebrationViewCr(RewardType.DailyQuestsUnlocked);
		
		ManagerRepository.Get<GameEventManager>().Emit(GameEventType.MapItemsNeedUpdating);
		
		yield return null;
		
		// Waits until input is enabled again before opening any quest view.
		while(UICamera.InputDisabled)
			yield return null;
		
		// A first-time player gets the welcome view followed by the quest view; everyone else goes
		// straight to the quest view through Show.
		if(IsFirstTime() && GetStartQuestIndex() > 0 && IsReadyToPlay())
		{
			yield return UIViewManager.Instance.ShowView<DailyQuestWelcomeView>().WaitForClose();
			yield return UIViewManager.Instance.ShowView<DailyQuestView>().WaitForClose();
		}
		else
			Show();
	}
	
	bool ShouldShowPopup(int levelUnlocked)
	{
		if(!IsInUse())
			return false;

		var mainLevelDatabase = levelDatabaseCollection.GetLevelDatabase<MainLevelDatabase>("Main");

		if(IsDailyQuestUnlocked)
			return false;

		// levelUnlocked is one past the farthest unlocked level. The popup fires only when that
		// level's human number equals the configured level's, not on any later level.
		LevelProxy farthestUnlockedLevel = new LevelProxy(mainLevelDatabase, levelUnlocked - 1);
		LevelProxy levelToProgressToRevealButton = new LevelProxy(mainLevelDatabase, configurationManager.GetConfig<DailyQuestConfig>().LevelRequiredForDailyQuests);		
		
		return (farthestUnlockedLevel.HumanNumber == levelToProgressToRevealButton.HumanNumber);
	}
	#endregion

	#region Badge Manager
	public void EvaluateBadgeNotificationState()
	{
		bool readyToPlay = WantAttention();

		// Edge-triggered: with wasReadyToPlay starting false, the first call where WantAttention
		// is true sets the badge, and later true calls add nothing until it has been false again.
		if (!wasReadyToPlay && readyToPlay)
			badgeManager.SetBadge(BadgeManager.DAILY_QUESTLEVEL_READY_TO_PLAY, 1);

		wasReadyToPlay = readyToPlay;
	}
	
	void HandleGameEvent(GameEvent e)
	{
		if(e.type == GameEventType.LevelFailed)
			EvaluateBadgeNotificationState();
		// A solved quest level moves the ladder on; the reward waits on the quest view.
		GameFlow.LevelFlowParameters data = e.context as GameFlow.LevelFlowParameters;
		if(e.type == GameEventType.LevelSolved && data != null && data.levelType == GameFlow.LevelType.DailyQuest)
			QuestLevelWasCompleted();
	}
	#endregion

	#region API

	public int GetActiveQuestNumberForAnalytics()
	{
		// The completed count is zero-based, so after 4 claimed quests the active quest reported
		// is number 5.
		return GetCompletedQuestNumber() + 1;
	}

	public int GetCompletedQuestNumber()
	{
		return State.CompletedQuestNumber;
	}
	
	public int GetTodayId()
	{
		// Days since the ladder started: started on day 100 and today is day 103 gives 3. While
		// StartDayId is still -1, the result is one more than today's day id.
		return DateHelper.GetDayID() - State.StartDayId;
	}
	
	public int GetDaysLeft()
	{
		int daysToday = GetTodayId();
		
		// For example, on ladder day 20 this gives 5. After day 25 it stays at 0, and before the
		// start it never goes above 25.
		return Mathf.Clamp(TOTAL_DAILY_QUESTS - daysToday, 0, TOTAL_DAILY_QUESTS);
	}

	public int GetSecondsLeftToday()
	{
		int today = DateHelper.GetDayID();

		DateTime dateTimeNow = DateTime.UtcNow;
		// Takes the local start of the next day id, converted to UTC, and subtracts the current
		// UTC time to get the seconds remaining.
		DateTime dateTimeTomorrow = DateHelper.GetLocalTimeFromDayID(today+1).ToUniversalTime();

		TimeSpan dateDifference = dateTimeTomorrow - dateTimeNow;

		return (int)dateDifference.TotalSeconds;
	}

	public string GetSecondsLeftTodayStr()
	{
		return L.FormatSecondsAsColumnSeparated( GetSecondsLeftToday(), L.Get("Ended"));
	}
	
	public DailyQuestInfo GetDailyQuestInfo(int dayId)
	{
		// dayId indexes DayItems directly, so it must be below the list's count; IsInUse requires
		// that count to be 25.
		return configurationManager.GetConfig<DailyQuestConfig>().DayItems[dayId];
	}
	
	public DailyQuestInfo GetActiveDailyQuestInfo()
	{
		int dayId = GetCompletedQuestNumber();
		return GetDailyQuestInfo(dayId);
	}
	
	public void Show()
	{
		PlayingDailyQuest = false;
		if(!IsInUse())
			return;

		ShowView();
	}

	#region handling of welcome view
	void OnWelcomeViewClosed()
	{
		ShowView();
	}
	#endregion

	void ShowView()
	{
		UIViewManager.Instance.ShowView<DailyQuestView>();
	}
	
	public bool HasPendingReward()
	{
		return State.PendingReward;
	}
	
	public void ConsumePendingReward()
	{
		if(!HasPendingReward())
			return;
		
		// The early return above makes extra calls do nothing, so one pending reward advances the
		// ladder by exactly one quest.
		State.PendingReward = false;
		State.CompletedQuestNumber++;

		// Records the current unavailable count, which brings GetNewNumberOfUnavailableQuests back
		// to 0 after a claim.
		SaveNumberOfUnavailableQuests();
		ManagerRepository.Get<UserSettingsManager>().CompletedQuestNumber = State.CompletedQuestNumber;
		Save();
	}
	
	public void QuestLevelWasCompleted(bool headStart = false)
	{
		// A head-start completion leaves today's day unrecorded, so today's quest is still open to
		// the player.
		if(!headStart)
			State.LastCompletedQuestDayId = GetTodayId();
		State.PendingReward = true;
		
		Save();
	}

	public bool HasQuestBeenCompletedToday()
	{
		return (GetTodayId() == State.LastCompletedQuestDayId);
	}

	public LevelProxy GetCurrentDailyQuestLevel()
	{
		var dailyLevelDatabase = levelDatabaseCollection.GetLevelDatabase<MainLevelDatabase>("Daily");
		return new LevelProxy(dailyLevelDatabase, State.CompletedQuestNumber);
	}
		
	public void PlayQuestLevel()
	{
		Database.Sounds.buttonTap.Play();

		// The completed count doubles as the index of the next quest level in the "Daily"
		// database.
		int levelIndex = State.CompletedQuestNumber;		
		if (!MainLevelDatabaseUtility.IsLevelIdValid( levelIndex ))
			return;

		var dailyLevelDatabase = levelDatabaseCollection.GetLevelDatabase<MainLevelDatabase>("Daily");
		// Gate levels are not started as quests.
		if (dailyLevelDatabase.GetLevel(levelIndex).LevelMetaData is GateMetaData)
			return;

		PlayingDailyQuest = true;

		GameFlow.StartNewGameFlow(
			new GameFlow.LevelFlowParameters
			{
				levelProxy = levelDatabaseCollection.GetLevelDatabase<DailyQuestLevelDatabase>("Daily").GetLevel(levelIndex),
				levelIndex = levelIndex,

				levelType = GameFlow.LevelType.DailyQuest
			},
			null			
		);
	}
	
	public bool IsDayUnlocked(int dayId)
	{
		// A day counts as unlocked only when its quest has been claimed: with 5 quests claimed,
		// days 0 to 4 are unlocked.
		return (dayId < State.CompletedQuestNumber);
	}

	public bool ShouldViewShowQuestAsAvailable(int dayId)
	{
		// Adds the quests lost since the last SaveNumberOfUnavailableQuests, so they are still
		// shown as available until that count is saved again.
		return dayId < GetFurthestAvailableQuest() + GetNewNumberOfUnavailableQuests();
	}

	public int GetFurthestAvailableQuest()
	{
		return TOTAL_DAILY_QUESTS - GetNumberOfUnavailableQuests();
	}

	int GetNumberOfUnavailableQuests()
	{
		// Quests beyond those that the remaining days can still cover are out of reach. Example:
		// 10 quests claimed on ladder day 20 with none done today gives 15 not done, 5 days left
		// and 10 unavailable, so the furthest quest is 15. If today's quest is already done, 4
		// days are left, 11 quests are unavailable and the furthest quest is 14.
		int numQuestsNotDone = TOTAL_DAILY_QUESTS - State.CompletedQuestNumber;
		int todayAdjustment = HasQuestBeenCompletedToday() ? 1 : 0;
		int daysLeft = GetDaysLeft() - todayAdjustment;
		
		return Mathf.Clamp(numQuestsNotDone - daysLeft, 0, TOTAL_DAILY_QUESTS);
	}	
	
	public int GetNewNumberOfUnavailableQuests()
	{
		int difference = GetNumberOfUnavailableQuests() - State.LastNumberOfUnavailableQuests;

		// This never goes below 0, even if the stored count is higher than the current one.
		return Mathf.Max(0, difference);
	}

	public int GetLastNumberOfUnavailableQuests()
	{
		return State.LastNumberOfUnavailableQuests;
	}	
		
	public void SaveNumberOfUnavailableQuests()
	{
		State.LastNumberOfUnavailableQuests = GetNumberOfUnavailableQuests(); 
	
		Save();
	}
	
	public bool IsNextChest(int chestId)
	{
		if (chestId < 0 || chestId >= TOTAL_DAILY_QUESTS)
			return false;

		// Scans forward from the current quest and stops at the first chest. With 5 quests claimed
		// and chests on days 7 and 12, only chestId 7 returns true; if no chest is left, the
		// result is false.
		int startChestIndex = GetCompletedQuestNumber();
		for(int i = startChestIndex; i < TOTAL_DAILY_QUESTS; i++)
		{
			DailyQuestInfo dailyInfo = GetDailyQuestInfo(i);
			if(IsChest(dailyInfo.VisualType))
				return (i == chestId);
		}
		
		return false;
	}
	#endregion

	#region Admin

	public void DeveloperReset()
	{
		ResetDailyQuests();
	}

	public void ResetIfFirstTime()
	{
		if(IsFirstTime())
		{
			ResetDailyQuests();

			int headStartQuestIndex = GetStartQuestIndex();
			// The state was reset just above, so the head start begins at quest 0 and runs up to
			// quest 3.
			headStartFiber.Start(GiveHeadStart(headStartQuestIndex));
		}
	}

	bool IsFirstTime()
	{
		return State.StartDayId == NO_QUESTS_COMPLETED_DAY_ID;
	}

	IEnumerator GiveHeadStart(int toDay = 0)
	{
		UICamera.DisableInput();

		// Only ConsumePendingReward in this class raises CompletedQuestNumber, so the loop moves
		// forward only if ClaimRewardCr leads to a claim.
		while(State.CompletedQuestNumber < toDay)
		{
			DailyQuestView view = UIViewManager.Instance.FindView<DailyQuestView>();

			yield return view.UpdateAvatarPosition(true);

			QuestLevelWasCompleted(true);
			if(HasPendingReward())
				yield return view.ClaimRewardCr();
		}

		// Input stays disabled through the last animation and a half-second pause, and is turned
		// back on after that.
		yield return FiberHelper.Wait(0.5f);
		
		UICamera.EnableInput();
	}

	void ResetDailyQuests()
	{
		// Replaces the whole state object; because State reads it back from UserSettingsManager
		// each time, the fresh object is used at once.
		ManagerRepository.Get<UserSettingsManager>().DailyQuestManagerState = new PersistableState();
		// Starting the ladder today makes IsFirstTime false from here on.
		ManagerRepository.Get<UserSettingsManager>().DailyQuestManagerState.ResetStartDayId();
		
		Save();

		OnDailyQuestsReset();
	}

	void OnDailyQuestsReset()
	{
		if(DailyQuestsReset != null)
			DailyQuestsReset(true);
	}

	const int DailyQuestHeadStartLevelIndex = 3;

	int GetStartQuestIndex()
	{
		return DailyQuestHeadStartLevelIndex;
	}

	public void SkipPlaying()
	{
		QuestLevelWasCompleted();
	}
	
	public void SkipWaiting()
	{
		// Clears the record of today's completion, so HasQuestBeenCompletedToday turns false and
		// the unavailable count saved next no longer includes the one-day adjustment.
		State.LastCompletedQuestDayId = NO_QUESTS_COMPLETED_DAY_ID;
		SaveNumberOfUnavailableQuests();
		Save();
	}

	#endregion

	public void EvaluateIfTimeToReset()
	{
		// The ladder resets after 25 days or after 25 claimed quests, whichever comes first.
		if(GetTodayId() >= TOTAL_DAILY_QUESTS || State.CompletedQuestNumber >= TOTAL_DAILY_QUESTS)
			ResetDailyQuests();
	}

	public bool IsChest(DailyQuestDotViewType type)
	{
		switch(type)
		{
			case DailyQuestDotViewType.Chest1:
			case DailyQuestDotViewType.Chest2:
			case DailyQuestDotViewType.Chest3:
			case DailyQuestDotViewType.Chest4:
			return true;
			
			default:
			return false;
		}
	}
	
	public bool IsInUse()
	{
		//Currency system is disabled
		if(!currencySystemManager.UseCurrencySystem)
			return false;
		
		//Not enough days
		if(configurationManager.GetConfig<DailyQuestConfig>().DayItems.Count != TOTAL_DAILY_QUESTS) 
			return false;
		
		return configurationManager.GetConfig<DailyQuestConfig>().InUse;
	}	

	public bool WantAttention()
	{
		// True when the feature is ready and there is either a reward to claim or a quest not yet
		// done today.
		return IsReadyToPlay() && (HasPendingReward() || !HasQuestBeenCompletedToday());
	}
	
	public bool IsReadyToPlay()
	{
		if(!IsInUse())
			return false;

		// Strictly greater: the farthest unlocked level index must be beyond the configured level.
		return MainProgressionManager.Instance.GetFarthestUnlockedLevelIndex() > configurationManager.GetConfig<DailyQuestConfig>().LevelRequiredForDailyQuests;
	}
	
	#region Persisting

	/// <summary>
	/// The saved progress of the ladder. The short JSON keys are the stored field names, so
	/// renaming one would stop older saved data from loading into it.
	/// </summary>
	public class PersistableState
	{
	    public PersistableState()
	    {
	        LastCompletedQuestDayId = NO_QUESTS_COMPLETED_DAY_ID;
	        CompletedQuestNumber = 0;
	        PendingReward = false;
	        // A new state counts as first-time until ResetStartDayId sets a real day.
	        StartDayId = NO_QUESTS_COMPLETED_DAY_ID;
	        LastNumberOfUnavailableQuests = 0;
	    }
            
	    [JsonSerializable("lcq")]
	    public int LastCompletedQuestDayId { get; set; }
	    [JsonSerializable("cqn")]
	    public int CompletedQuestNumber { get; set; }
	    [JsonSerializable("pr")]
	    public bool PendingReward { get; set; }
	    [JsonSerializable("sd")]
	    public int StartDayId { get; set; }
	    [JsonSerializable("lst")]
	    public int LastNumberOfUnavailableQuests { get; set; }

        public void MergeOtherIntoThis(PersistableState other, PersistableState otherOld)
	    {
	        // The other state is ignored once its own 25-day window has run out: started on day
	        // 100 and checked on day 126 gives 26, which is at least 25.
	        bool shouldResetFromOtherCloud = DateHelper.GetDayID() - other.StartDayId >= TOTAL_DAILY_QUESTS;
	        bool otherProgressGreater = (other.CompletedQuestNumber > CompletedQuestNumber);
	        // All five fields are copied together, so the merged state never mixes progress from
	        // two ladders.
	        if (!shouldResetFromOtherCloud && otherProgressGreater)
	        {
	            LastCompletedQuestDayId = other.LastCompletedQuestDayId;
	            CompletedQuestNumber = other.CompletedQuestNumber;
	            PendingReward = other.PendingReward;
	            StartDayId = other.StartDayId;
	            LastNumberOfUnavailableQuests = other.LastNumberOfUnavailableQuests;
	        }
	    }

	    public bool DataEqual(PersistableState other)
	    {
	        // Compares every persisted field, which are the same five that MergeOtherIntoThis
	        // copies.
	        if (LastCompletedQuestDayId != other.LastCompletedQuestDayId) return false;
	        if (CompletedQuestNumber != other.CompletedQuestNumber) return false;
	        if (PendingReward != other.PendingReward) return false;
	        if (StartDayId != other.StartDayId) return false;
	        if (LastNumberOfUnavailableQuests != other.LastNumberOfUnavailableQuests) return false;
	        return true;
	    }

	    public void ResetStartDayId()
	    {
	        StartDayId = DateHelper.GetDayID();
	    }
	}

	DailyQuestManager.PersistableState State
	{
		get
		{
			// Read from UserSettingsManager on every access instead of being cached in this class.
			return ManagerRepository.Get<UserSettingsManager>().DailyQuestManagerState;
		}
	}

	//the state is persisted on the UserSettingsManager so we only need to check it for synchronization
	public void Save()
	{
		// Writes the state back through the UserSettingsManager setter, then flags a sync for
		// PerformSyncIfNeeded.
		ManagerRepository.Get<UserSettingsManager>().DailyQuestManagerState = ManagerRepository.Get<UserSettingsManager>().DailyQuestManagerState;
		needSync = true;
	}
	
	public void PerformSyncIfNeeded()
	{
		if(needSync)
		{
			// The flag is cleared before the sync call, so a Save made during the sync flags a new
			// one.
			needSync = false;
			ManagerRepository.Get<UserSettingsManager>().SyncUserSettings ();
		}
	}
	
	#endregion


	#region Implementation of FriendsCompletedQuest

	const string PrefsFriendsCompletedQuest = "PersistedFriendsCompletedQuest";

	public class PersistedFriendsCompletedQuestWrapper
	{
		[JsonSerializable("dqfo", typeof(int))]
		public Dictionary<string, int> PersistedFriendsCompletedQuest { get; set; }
	}

	public Dictionary<string, int> PersistedFriendsCompletedQuest 
	{
		get 
		{
			// Each access parses the stored JSON again and returns a new dictionary, so changes to
			// that dictionary are kept only if it is assigned back.
			string friendsCompletedQuestJsonString = SynetroPlayerPrefs.GetSecuredString(PrefsFriendsCompletedQuest, string.Empty);
			if( friendsCompletedQuestJsonString.Length > 0 )
			{
				Hashtable table = MiniJsonExtensions.hashtableFromJson( friendsCompletedQuestJsonString);
				Dictionary<string,int> completedQuest = JsonSerializer.HashtableToObject<PersistedFriendsCompletedQuestWrapper>( table ).PersistedFriendsCompletedQuest;
				if( completedQuest != null )
					return completedQuest;
			}
			// An empty stored string, or JSON without the "dqfo" field, gives an empty dictionary.
			return new Dictionary<string, int>();
		}
		set 
		{ 
			if( value != null )
			{
				PersistedFriendsCompletedQuestWrapper wrapper = new PersistedFriendsCompletedQuestWrapper { PersistedFriendsCompletedQuest = value };
				
				string jsonString = JsonSerializer.ObjectToHashtable( wrapper).toJson();
				SynetroPlayerPrefs.SetSecuredString( PrefsFriendsCompletedQuest, jsonString );
			}
			else
			{			
				// Storing an empty string makes the getter return an empty dictionary afterwards.
				SynetroPlayerPrefs.SetSecuredString( PrefsFriendsCompletedQuest, string.Empty );
			}
		}
	}

	#endregion
}
