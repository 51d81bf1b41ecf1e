/*
 * Keeps the player's progress and economy in two locally stored settings blobs, public and
 * private, and reconciles them with a per-user copy held through the cloud client. The constructor
 * loads both blobs and the last known cloud copy from secured prefs, runs the version converter on
 * the raw hashtables before deserializing them, and creates defaults for a new player. Property
 * setters write through to prefs at once unless BatchUpdating defers the writes. Syncing runs as a
 * coroutine that fetches, creates or updates the cloud copy. Newer cloud data is merged into local
 * state against the cached cloud copy, which acts as the shared baseline, and events report coin,
 * life and sync changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using VelviNia.PuzzleGame.MainLevels;
using Object = UnityEngine.Object;
using VelviNia.PuzzleGame.Dlc.Gate;
using VelviNia.PuzzleGame.Social;
using VelviNia.PuzzleGame.Dlc.Boosts;
using VelviNia.FeatureManager;
using Synetro;
using VelviNia.Foundation;
using UnityEngine;
using VelviNia.PuzzleGame.Achievements;
using VelviNia.PuzzleGame.DailyQuests;
using VelviNia.PuzzleGame.Presents;
using VelviNia.PuzzleGame.LevelGoals;
using VelviNia.PuzzleGame.ReengagementRewards;
using VelviNia.PuzzleGame.ThemeHunt;

public class UserSettingsManager
{
	public event System.Action				CoinsChanged;
	public event System.Action<UserSettingsManager>
											LivesChanged;
	public event System.Action<UserSettingsManager>
											SettingsSynced;
	
	const string			PREFS_CACHED_CLOUD_USER_SETTINGS  = "UserSettingsManagerCachedCloudUserSettings";
	const string			PREFS_LOCAL_PUBLIC_USER_SETTINGS  = "UserSettingsManagerLocalPublicUserSettings";
	const string			PREFS_LOCAL_PRIVATE_USER_SETTINGS = "UserSettingsManagerLocalPrivateUserSettings";
	const string			PREFS_DISABLE_MUSIC               = "disable_music";
	const string			PREFS_DISABLE_SOUND               = "disable_sound";

	readonly CloudClient									cloudClient;
	/// <summary>
	/// Defaults to a no-op so every call site can invoke it without a null check. It always
	/// receives the private hashtable first and the public one second, before either is turned into
	/// an object.
	/// </summary>
	readonly Action<Hashtable, Hashtable>					versionConverter = (a, b) => {};
	LocalUserSettings										localSettings;
	/// <summary>
	/// Last cloud copy seen for the current user, mirrored to prefs; null means none is known. It
	/// is the baseline for LocalSettingsModified and for the delta merges in MergeNewCloudSettings.
	/// </summary>
	CloudUserSettings										cloudSettings;
	/// <summary>
	/// While false, the next sync fetches from the cloud even if a cached copy exists. It becomes
	/// true after a fetch attempt that did not fail.
	/// </summary>
	bool													hasLoadedSettingsThisSession;
	/// <summary>
	/// Guards SyncUserSettingsCr so that only one internal sync pass runs at a time.
	/// </summary>
	bool													syncInProgress;
	/// <summary>
	/// While true, the batch-aware save methods skip their prefs writes; SaveLocalSettings ignores
	/// this flag.
	/// </summary>
	bool													batchUpdating;
	/// <summary>
	/// While true, a sync holding cloud data to merge waits frame by frame before calling
	/// MergeNewCloudSettings.
	/// </summary>
	public bool CloudSettingsMergeBlocked;

	public UserSettingsManager (CloudClient cloudClient, Action<Hashtable, Hashtable> versionConverter)
	{
		this.cloudClient = cloudClient;

		if (versionConverter != null)
		{
			this.versionConverter = versionConverter;
		}

		// Local blobs are loaded first because isNew comes from them. The cached cloud copy is
		// loaded separately and is kept even when defaults are created.
		LoadLocalSettings(out bool isNew);
		LoadCloudCachedSettings();

		// If either blob was empty, both are replaced by fresh defaults, so a lone surviving blob
		// is dropped.
		if (isNew)
		{
			MakeDefaultPlayerSettings();
		}

		hasLoadedSettingsThisSession = false;
		
		// Lets a login or logout trigger a sync or clear the cache; see UserChangedHandler.
		cloudClient.UserChanged += UserChangedHandler;
	}

	~UserSettingsManager ()
	{
		// Detaches the handler that the constructor registered.
		cloudClient.UserChanged -= UserChangedHandler;
	}

	public PublicUserSettings Public
	{
		get {
			return localSettings.Public;
		}
	}

	public PrivateUserSettings Private
	{
		get {
			return localSettings.Private;
		}
	}
	
	/// <summary>
	/// Makes the next sync refetch the cloud copy instead of trusting the cache.
	/// </summary>
	public void ClearHasLoadedSettingsThisSession() {
		hasLoadedSettingsThisSession = false;
	}
	
	//--------------------------------------------------------------------------
	CloudUserSettings CloudSettings
	{
		get {
			return this.cloudSettings;
		}
		set  {
			// Assigning through this property also persists the cache. Direct writes to the field,
			// as in LoadCloudCachedSettings and UserChangedHandler, are not saved unless a save
			// follows.
			this.cloudSettings = value;
			this.SaveCachedCloudUserSettings();
		}
	}

	void SaveLocalPublicUserSettings ()
	{
		// Skipped during batching; clearing BatchUpdating writes the blob later.
		if (!batchUpdating)
		{
			string publicSettingsString = (JsonSerializer.ObjectToHashtable(localSettings.Public) ?? new Hashtable()).toJson();
			SynetroPlayerPrefs.SetSecuredString(PREFS_LOCAL_PUBLIC_USER_SETTINGS, publicSettingsString);
		}
	}

	public void SaveLocalPrivateUserSettings ()
	{
		if (!batchUpdating)
		{
			string privateSettingsString = (JsonSerializer.ObjectToHashtable(localSettings.Private) ?? new Hashtable()).toJson();
			SynetroPlayerPrefs.SetSecuredString(PREFS_LOCAL_PRIVATE_USER_SETTINGS, privateSettingsString);
		}
	}

	void SaveLocalSettings ()
	{
		// Writes both blobs whatever BatchUpdating says, for paths that replace or merge both
		// halves at once.
		string publicSettingsString = (JsonSerializer.ObjectToHashtable(localSettings.Public) ?? new Hashtable()).toJson();
		SynetroPlayerPrefs.SetSecuredString(PREFS_LOCAL_PUBLIC_USER_SETTINGS, publicSettingsString);

		string privateSettingsString = (JsonSerializer.ObjectToHashtable(localSettings.Private) ?? new Hashtable()).toJson();
		SynetroPlayerPrefs.SetSecuredString(PREFS_LOCAL_PRIVATE_USER_SETTINGS, privateSettingsString);
	}

	void LoadLocalSettings (out bool isNew)
	{
		// A missing or unparsable value becomes an empty table, so isNew is true whenever either
		// blob has no keys.
		Hashtable privateSettings	= MiniJsonExtensions.hashtableFromJson(SynetroPlayerPrefs.GetSecuredString(PREFS_LOCAL_PRIVATE_USER_SETTINGS, string.Empty)) ?? new Hashtable();
		Hashtable publicSettings	= MiniJsonExtensions.hashtableFromJson(SynetroPlayerPrefs.GetSecuredString(PREFS_LOCAL_PUBLIC_USER_SETTINGS,  string.Empty)) ?? new Hashtable();
		isNew						= (privateSettings.Count == 0) || (publicSettings.Count == 0);

		// The converter edits the raw tables in place, so older stored layouts are upgraded before
		// deserialization.
		versionConverter(privateSettings, publicSettings);
		localSettings = new LocalUserSettings {
			Private = JsonSerializer.HashtableToObject<PrivateUserSettings>(privateSettings),
			Public  = JsonSerializer.HashtableToObject<PublicUserSettings> (publicSettings),
		};
	}
		
	void LoadCloudCachedSettings ()
	{
		string cachedSettingsString = SynetroPlayerPrefs.GetSecuredString(PREFS_CACHED_CLOUD_USER_SETTINGS, string.Empty);

		// An empty string, which SaveCachedCloudUserSettings writes for a null copy, means no
		// cached copy.
		if (cachedSettingsString.Length > 0) {
			Hashtable cachedSettings = MiniJsonExtensions.hashtableFromJson(cachedSettingsString);
			if (cachedSettings != null)
			{
				// The cached copy keeps its halves under the privateSettings and publicSettings
				// keys, and these are upgraded in place before the whole table is deserialized.
				versionConverter(cachedSettings ["privateSettings"] as Hashtable, cachedSettings ["publicSettings"] as Hashtable);
			}
			this.cloudSettings = JsonSerializer.HashtableToObject<CloudUserSettings> (cachedSettings);
		} else {
			this.cloudSettings = null;
		}
	}

	void SaveCachedCloudUserSettings ()
	{
		if (this.cloudSettings != null) {
			string cloudSettingsString = MiniJsonExtensions.toJson(JsonSerializer.ObjectToHashtable(cloudSettings));
			SynetroPlayerPrefs.SetSecuredString(PREFS_CACHED_CLOUD_USER_SETTINGS, cloudSettingsString);
		} else {
			// Stored as an empty string so that the next LoadCloudCachedSettings yields a null
			// copy.
			SynetroPlayerPrefs.SetSecuredString(PREFS_CACHED_CLOUD_USER_SETTINGS, string.Empty);
		}
	}

	public void OverrideUserSettings (PrivateUserSettings privateUserSettings, PublicUserSettings publicUserSettings)
	{
		this.localSettings.Private = privateUserSettings;
		this.localSettings.Public = publicUserSettings;
		// Replaces both halves and saves them together; no events fire and the cloud cache is left
		// unchanged.
		this.SaveLocalSettings();
	}

	void MakeDefaultPlayerSettings ()
	{
		localSettings.Public  = new PublicUserSettings();
		localSettings.Private = new PrivateUserSettings();
		// A new player starts with 4 lives; every other field keeps its default.
		localSettings.Private.Lives = 4;

		SaveLocalSettings();
	}

	void UserChangedHandler (CloudUser user)
	{
		// A valid user forces a fresh fetch; otherwise the cloud copy of the previous user is
		// forgotten and the cleared cache is saved.
		if (cloudClient.HasValidUser) {
			hasLoadedSettingsThisSession = false;
			SyncUserSettings();
		} else {
			this.cloudSettings = null;
			this.SaveCachedCloudUserSettings();
		}
	}

	public bool BatchUpdating {
		get {
			return batchUpdating;
		}
		set {
			this.batchUpdating = value;
			// Turning batching off writes both blobs once, which covers every setter call made
			// while it was on. Turning it on writes nothing.
			if (!this.batchUpdating)
			{
				this.SaveLocalPublicUserSettings();
				this.SaveLocalPrivateUserSettings();
			}
		}
	}
	
	#region Private setting properties
	/// <summary>
	/// Each setter in this region changes one field and rewrites the blob that holds it through the
	/// batch-aware save methods.
	/// </summary>
	public bool LikeUsFreeBeeConsumed {
		get {
			return localSettings.Private.LikeUsFreeBeeConsumed;
		}
		set {
			localSettings.Private.LikeUsFreeBeeConsumed = value;
			SaveLocalPrivateUserSettings();
		}
	}
	
	public bool FollowUsFreeBeeConsumedTwitter {
		get {
			return localSettings.Private.FollowUsFreeBeeConsumedTwitter;
		}
		set {
			localSettings.Private.FollowUsFreeBeeConsumedTwitter = value;
			SaveLocalPrivateUserSettings();
		}
	}
	
	public bool FollowUsFreeBeeConsumedInstagram {
		get {
			return localSettings.Private.FollowFreeBeeConsumedInstagram;
		}
		set {
			localSettings.Private.FollowFreeBeeConsumedInstagram = value;
			SaveLocalPrivateUserSettings();
		}
	}
	
	public bool FollowUsFreeBeeConsumedYoutube {
		get {
			return localSettings.Private.FollowFreeBeeConsumedYoutube;
		}
		set {
			localSettings.Private.FollowFreeBeeConsumedYoutube = value;
			SaveLocalPrivateUserSettings();
		}
	}

	//--------------------------------------------------------------------------
	public bool IsPayingUser {
		get {
			return localSettings.Private.IsPayingUser;
		}
		set {
			localSettings.Private.IsPayingUser = value;
			SaveLocalPrivateUserSettings();
		}
	}

	//--------------------------------------------------------------------------
	public int LatestUnlockedLevel {
		get {
			return localSettings.Public.LatestUnlockedLevel;
		}
		set {
			localSettings.Public.LatestUnlockedLevel = value;
			// MaxReachedLevel only ratchets upward. Setting 12 after a max of 15 leaves the max at
			// 15, while setting 20 raises it to 20. MaxReachedLevel has no setter, so this is the
			// only place in this class that changes it field by field.
			localSettings.Public.MaxReachedLevel = Math.Max(localSettings.Public.MaxReachedLevel, value);
			SaveLocalPublicUserSettings();
		}
	}

	//--------------------------------------------------------------------------
	public int MaxReachedLevel {
		get {
			return localSettings.Public.MaxReachedLevel;
		}
	}

	//--------------------------------------------------------------------------
	public int CompletedQuestNumber {
		get {
			return localSettings.Public.CompletedQuestNumber;
		}
		set {
			localSettings.Public.CompletedQuestNumber = value;
			SaveLocalPublicUserSettings();
		}
	}
	
	//--------------------------------------------------------------------------
	public float TotalSecondsPlayed {
		get {
			return localSettings.Public.TotalSecondsPlayed;
		}
		set {
			localSettings.Public.TotalSecondsPlayed = value;
			SaveLocalPublicUserSettings();
		}
	}

	public bool UserIsVip
	{
		get
		{
			return localSettings.Public.UserIsVip;
		}
		set
		{
			localSettings.Public.UserIsVip = value;
			SaveLocalPublicUserSettings();
		}
	}
	
	//--------------------------------------------------------------------------
	public int SessionsPlayed {
		get {
			return localSettings.Public.SessionsPlayed;
		}
		set {
			localSettings.Public.SessionsPlayed = value;
			SaveLocalPublicUserSettings();
		}
	}
	#endregion

	#region Lives system

	public int Lives {
		get {
			return localSettings.Private.Lives;
		}
		set {
			// The prefs write and the LivesChanged event happen only on a real change. The save
			// comes first, so handlers see a value that is already stored.
			if(localSettings.Private.Lives != value)
			{
				this.localSettings.Private.Lives = value;
				this.SaveLocalPrivateUserSettings();
				OnLivesChanged();
			}
		}
	}

	public int UnlimitedLivesSecondsSaved {
		get {
			return localSettings.Private.UnlimitedLivesSecondsSaved;
		}
		set {
			// Saved only on change, and unlike Lives it raises no event.
			if(localSettings.Private.UnlimitedLivesSecondsSaved != value)
			{
				this.localSettings.Private.UnlimitedLivesSecondsSaved = value;
				this.SaveLocalPrivateUserSettings();
			}
		}
	}

	#endregion

	#region Coin system

	public int GetCoins ()
	{
		return this.localSettings.Private.Coins;
	}

	public void AddCoins (int amount, string causeTag)
	{
		this.SetCoins(this.GetCoins() + amount, causeTag);
	}
	
	public void SubCoins (int amount, string causeTag)
	{
		this.SetCoins(this.GetCoins() - amount, causeTag);
	}

	public void SetCoins(int newAmount, string causeTag)
	{
		// With coins at 30, SubCoins(50) asks for -20, which is clamped to 0. Analytics logs the
		// old value and the clamped one before the field is assigned.
		if (localSettings.Private.Coins != newAmount)
		{
			int checkedValue = newAmount;
			if(checkedValue < 0)
			{
				checkedValue = 0;
			}
			Analytics.Instance.LogCoinsModified(localSettings.Private.Coins, checkedValue,causeTag);
			localSettings.Private.Coins = checkedValue;
			SaveLocalPrivateUserSettings();
		}
		// Fires on every call, even when the amount did not change, so AddCoins(0, tag) still
		// notifies listeners.
		OnCoinsChanged();
	}

	public bool HasEnoughCoins (int pRequiredAmount)
	{
		// True when the balance equals the amount, and for any amount of zero or less.
		return pRequiredAmount <= this.GetCoins();
	}

	#endregion

	#region Persistence
	//--------------------------------------------------------------------------
	public MainProgressionManager.PersistableState LevelDatabaseState {
		get {
			return localSettings.Private.LevelDatabaseState;
		}
		// Each state setter in this region stores the reference and rewrites the whole private
		// blob, unless BatchUpdating defers the write.
		set {
			localSettings.Private.LevelDatabaseState = value;
			SaveLocalPrivateUserSettings();
		}
	}

	//--------------------------------------------------------------------------
	public GateManager.PersistableState GateManagerState {
		get {
			return localSettings.Private.GateManagerState;
		}
		set {
			localSettings.Private.GateManagerState = value;
			SaveLocalPrivateUserSettings();
		}
	}

	//--------------------------------------------------------------------------
	public BoostManager.PersistableState BoostManagerState {
		get {
			return localSettings.Private.BoostManagerState;
		}
		set {
			localSettings.Private.BoostManagerState = value;
			SaveLocalPrivateUserSettings();
		}
	}

	//--------------------------------------------------------------------------
	public AchievementsManager.PersistableState AchievementsManagerState {
		get
		{
			return localSettings.Private.AchievementsManagerState;
		}
		set
		{
			localSettings.Private.AchievementsManagerState = value;
			SaveLocalPrivateUserSettings();
		}
	}

	//--------------------------------------------------------------------------
	public DailyQuestManager.PersistableState DailyQuestManagerState {
		get
		{
			return localSettings.Private.DailyQuestManagerState;
		}
		set
		{
			localSettings.Private.DailyQuestManagerState = value;
			SaveLocalPrivateUserSettings();
		}
	}
	
	//--------------------------------------------------------------------------
	public VipManager.PersistableState VipManagerState {
		get {
			return localSettings.Private.VipManagerState;
		}
		set {
			localSettings.Private.VipManagerState = value;
			SaveLocalPrivateUserSettings();
		}
	}
	
	//--------------------------------------------------------------------------
	public GameStatistics.PersistableState GameStatisticsState {
		get
		{
			return localSettings.Private.GameStatisticsState;
		}
		set
		{
			localSettings.Private.GameStatisticsState = value;
			SaveLocalPrivateUserSettings();
		}
	}

	//--------------------------------------------------------------------------
	public PresentsManager.PersistableState PresentsManagerState {
		get
		{
			return localSettings.Private.PresentsManagerState;
		}
		set
		{
			localSettings.Private.PresentsManagerState = value;
			SaveLocalPrivateUserSettings();
		}
	}

	//--------------------------------------------------------------------------
	public TournamentManager.PersistableState TournamentManagerState {
		get
		{
			return localSettings.Private.TournamentManagerState;
		}
		set
		{
			localSettings.Private.TournamentManagerState = value;
			SaveLocalPrivateUserSettings();
		}
	}

	//--------------------------------------------------------------------------
	public ThemeHuntManagerBase.PersistableState ThemeHuntManagerState
	{
		get
		{
			return localSettings.Private.ThemeHuntManagerState;
		}
		set
		{
			localSettings.Private.ThemeHuntManagerState = value;
			SaveLocalPrivateUserSettings();
		}
	}
	
	//--------------------------------------------------------------------------

	public FeatureManagerPersistableState FeatureManagerState
	{
		get
		{
			return localSettings.Private.FeatureManagerState;
		}
		set
		{
			localSettings.Private.FeatureManagerState = value;
			SaveLocalPrivateUserSettings();
		}
	}

	//--------------------------------------------------------------------------

	public PersistableState ReengagementRewardsState
	{
		get
		{
			return localSettings.Private.ReengagementRewardsState;
		}

		set
		{
			localSettings.Private.ReengagementRewardsState = value;
			SaveLocalPrivateUserSettings();
		}
	}

	//--------------------------------------------------------------------------
	public AdFreePeriodEndManager.PersistableState AdFreePeriodEndManagerState
	{
		get
		{
			return localSettings.Private.AdFreePeriodEndManagerState;
		}
		set
		{
			localSettings.Private.AdFreePeriodEndManagerState = value;
			SaveLocalPrivateUserSettings();
		}
	}

	public bool IsSubscriptionSystemActivated
	{
		get
		{
			return localSettings.Private.IsSubscriptionSystemActivated;
		}
		set
		{
			localSettings.Private.IsSubscriptionSystemActivated = value;
			SaveLocalPrivateUserSettings();
		}
	}

	public bool IsNoAdsPackSystemActivated
	{
		get
		{
			return localSettings.Private.IsNoAdsPackSystemActivated;
		}
		set
		{
			localSettings.Private.IsNoAdsPackSystemActivated = value;
			SaveLocalPrivateUserSettings();
		}
	}

	/// <summary>
	/// A player who already pays (bought anything, which removes ads) is not offered the ad-free
	/// trial or subscription.
	/// </summary>
	public bool IsEligibleForNoAdFreeTrial
	{
		get
		{
			return !localSettings.Private.IsPayingUser;
		}
	}

	public bool IsEligibleForNoAdSubscription
	{
		get
		{
			return !localSettings.Private.IsPayingUser;
		}
	}

	#endregion

	//--------------------------------------------------------------------------
	bool IsError (object error)
	{
		// Any non-null error object from a cloud callback counts as a failure.
		return error != null;
	}
	
	//--------------------------------------------------------------------------
	void OnLivesChanged ()
	{
		if (LivesChanged != null)
		{
			LivesChanged(this);
		}
	}

	void OnCoinsChanged ()
	{
		if (this.CoinsChanged != null)
		{
			this.CoinsChanged();
		}
	}

	//--------------------------------------------------------------------------
	void OnSettingsSynced()
	{
		if (SettingsSynced != null)
		{
			SettingsSynced(this);
		}
	}

	public void SyncUserSettings()
	{
		// Starts the sync without waiting for it; yield on SyncUserSettingsCr to wait for
		// completion.
		FiberCtrl.Pool.Run(SyncUserSettingsCr());
	}

	public IEnumerator SyncUserSettingsCr()
	{
		// A caller that arrives during a running sync only waits for it to finish and does not
		// start a second pass.
		if (this.syncInProgress)
		{
			while (this.syncInProgress)
			{
				yield return null;
			}
		}
		else
		{
			this.syncInProgress = true;
			
			// Drives the inner coroutine by hand and forwards each yielded value, so that
			// syncInProgress is cleared only after the inner coroutine completes.
			IEnumerator internalSync = this.SyncUserSettingsInternalCr();
			while (internalSync.MoveNext())
			{
				yield return internalSync.Current;
			}
			
			this.syncInProgress = false;
		}
	}

	public IEnumerator SyncUserSettingsInternalCr()
	{
		object error = null;

		// Without a valid user nothing happens, and SettingsSynced does not fire.
		if (!cloudClient.HasValidUser) {
			yield break;
		}

		yield return null;

		// The LocalSettingsModified getter reads CloudSettings, so the null test must come first.
		// This block runs when no cloud copy is known or local data still matches it; if local
		// data has changed and a copy is known, control goes straight to the update step.
		if ((this.CloudSettings == null) || (this.LocalSettingsModified == false)) {
			// Fetches when this session has not loaded yet or when no copy is known; otherwise the
			// cached copy is trusted.
			if ((!hasLoadedSettingsThisSession) || (CloudSettings == null)) {
				CloudUserSettings newCloudSettings = null;
				IEnumerator getSettings = cloudClient.GetUserSettings((err, settings) => {
					error = err;
					if (settings != null) {
						newCloudSettings = settings;
					}
				});
				while (getSettings.MoveNext()) {
					yield return getSettings.Current;
				}

				// A failed fetch ends the pass without the event, and hasLoadedSettingsThisSession
				// stays false, so the next sync fetches again.
				if (IsError(error)) {
					yield break;
				}

				if (newCloudSettings != null) 
				{
					while(CloudSettingsMergeBlocked)
					{
						yield return null;
					}
					this.MergeNewCloudSettings(newCloudSettings);
				}
				// Set even when the server returned no settings, which lets the create step below
				// run.
				hasLoadedSettingsThisSession = true;
			}

			// create
			if (this.CloudSettings == null) {
				// initial settings creation
				Hashtable privateSettings = JsonSerializer.ObjectToHashtable(localSettings.Private);
				Hashtable publicSettings  = JsonSerializer.ObjectToHashtable(localSettings.Public);

				// Uploads the current local blobs as the first cloud copy. The callback assigns
				// the result through CloudSettings, so the cache is persisted.
				IEnumerator createSettings = cloudClient.CreateUserSettings(privateSettings, publicSettings, (err, settings) => {
					error = err;
					CloudSettings = settings;
				});
				while (createSettings.MoveNext()) {
					yield return createSettings.Current;
				}

				if(error == null)
				{
					// A successful creation grants 70 coins and shows the first-login celebration.
					AddCoins(70, "NewUserSettingsCreated");
					ManagerRepository.Get<CelebrationManager>().AddRewardForCelebration("Coins", 70);
					yield return ManagerRepository.Get<CelebrationManager>().ShowCelebrationViewCr(RewardType.FirstTimeFacebookLogin);
				}
				
				var tournamentManager = ManagerRepository.Get<TournamentManager> ();
				var tournamentConfig  = Synetro.ConfigurationManager.Get<TournamentConfig> ();
				var livesConfig       = Synetro.ConfigurationManager.Get<LivesConfig> ();
				// Lives rise to at least the configured maximum, and a higher count is kept.
				// Tournament lives get the same top-up. Both happen whether or not the creation
				// succeeded.
				Lives = Mathf.Max (livesConfig.LifeRegenerationMaxCount, Lives);
				if (tournamentManager.GetNumberOfLives () < tournamentConfig.LifeRegenerationMaxCount) {
					tournamentManager.SetLives (tournamentConfig.LifeRegenerationMaxCount);
				}
				// Ends without SettingsSynced. Because this branch always exits, CloudSettings is
				// non-null on every path that reaches the update step below.
				yield break;
			}
		}

		// update
		if (LocalSettingsModified) {
			// Retries until the server accepts an update or reports an error. When the server
			// rejects the update because its copy changed, that copy is merged, and the loop
			// reserializes the merged local data and resends it with the Version of the newly
			// stored CloudSettings.
			bool localSettingsSent = false;
			error = null;
			while (!localSettingsSent && (error == null)) {

				Hashtable privateSettings = JsonSerializer.ObjectToHashtable (localSettings.Private);
				Hashtable publicSettings  = JsonSerializer.ObjectToHashtable (localSettings.Public);

				CloudUserSettings newCloudSettings = null;
				IEnumerator updateSettings = cloudClient.UpdateUserSettings(privateSettings, publicSettings, this.CloudSettings.Version, (err, settings, updated) => {
					error = err;
					// Not updated with settings returned signals a conflict. A success stores the
					// returned copy as the new baseline.
					if (!updated && settings != null) {
						newCloudSettings = settings;
					} else if (error == null) {
						this.CloudSettings = settings;
					}
					localSettingsSent = updated;
				});
				while (updateSettings.MoveNext()) {
					yield return updateSettings.Current;
				}

				if (newCloudSettings != null) {
					while (CloudSettingsMergeBlocked)
					{
						yield return null;
					}
					this.MergeNewCloudSettings (newCloudSettings);
				}
			}

			// Errors end the pass without SettingsSynced.
			if (IsError(error)) {
				yield break;
			}
		}

		// Reached only after a fetch or update with no error.
		OnSettingsSynced();
	}

	bool LocalSettingsModified {
		get {
			// Deserializes each cloud half and compares it with DataEqual, public first, returning
			// at the first difference; it requires a non-null CloudSettings.
			var cloudPublicSettings  = JsonSerializer.HashtableToObject<PublicUserSettings>(CloudSettings.Public);

			if (localSettings.Public.DataEqual (cloudPublicSettings) == false) {
				return true;
			}

			var cloudPrivateSettings = JsonSerializer.HashtableToObject<PrivateUserSettings>(CloudSettings.Private);
			if (localSettings.Private.DataEqual(cloudPrivateSettings) == false) {
				return true;
			}

			return false;
		}
	}

	void MergeNewCloudSettings (CloudUserSettings newSettings)
	{
		// Incoming raw halves are upgraded the same way as locally stored ones.
		versionConverter(newSettings.Private, newSettings.Public);

		// With no previous copy there is no baseline, so counters take cloud values instead of
		// deltas.
		bool firstSync = this.CloudSettings == null;
		if (newSettings.Private == null) {
			// A missing private half is replaced by the serialized defaults; the public half gets
			// no such substitute.
			newSettings.Private = JsonSerializer.ObjectToHashtable(new PrivateUserSettings());
		}
		PrivateUserSettings newPrivateSettings = JsonSerializer.HashtableToObject<PrivateUserSettings>(newSettings.Private);
		PublicUserSettings  newPublicSettings  = JsonSerializer.HashtableToObject<PublicUserSettings> (newSettings.Public);
		PrivateUserSettings oldPrivateSettings = this.CloudSettings == null ? null : JsonSerializer.HashtableToObject<PrivateUserSettings> (this.CloudSettings.Private);
		PublicUserSettings  oldPublicSettings  = this.CloudSettings == null ? null : JsonSerializer.HashtableToObject<PublicUserSettings>  (this.CloudSettings.Public);

		// general settings
		int newVersion = newPublicSettings.LatestUnlockedLevel;
		// Values above 1000 are integer-divided by 1000 before comparing, so 2500 becomes 2. With
		// cloud 45 and local 40, both stay as they are and the cloud's 45 wins because it is
		// larger. Equal results keep the larger raw value, and a smaller cloud result is ignored.
		if(newVersion > 1000)
		{
			newVersion /= 1000;
		}
		int myVersion = this.LatestUnlockedLevel;
		if (myVersion > 1000)
		{
			myVersion /= 1000;
		}
		if (newVersion == myVersion)
		{
			this.LatestUnlockedLevel = Mathf.Max(newPublicSettings.LatestUnlockedLevel, this.LatestUnlockedLevel);
		}
		else if (newVersion > myVersion)
		{
			this.LatestUnlockedLevel = newPublicSettings.LatestUnlockedLevel;
		}
		// else ignore

		this.UserIsVip |= newPublicSettings.UserIsVip;

		// VIP and the flags at the end are OR-ed, and lives and saved unlimited-life seconds take
		// the larger value, so a merge never takes any of these away.
		this.Lives = Mathf.Max(this.Lives, newPrivateSettings.Lives);
		this.UnlimitedLivesSecondsSaved = Mathf.Max(this.UnlimitedLivesSecondsSaved, newPrivateSettings.UnlimitedLivesSecondsSaved);
		if (!firstSync)
		{
			// The change since the last known cloud copy is applied on top of local data. With old
			// cloud coins 100, new cloud coins 130 and local coins 90, local becomes 120. Sessions
			// are clamped at 0.
			var dSessionsPlayed = newPublicSettings.SessionsPlayed - oldPublicSettings.SessionsPlayed;
			this.SessionsPlayed = Mathf.Max(0, this.SessionsPlayed + dSessionsPlayed);

			var dCoins = newPrivateSettings.Coins - oldPrivateSettings.Coins;
			this.AddCoins(dCoins, "MergeNewCloudSetting|NotFirstSync");
		}
		else
		{
			// The first sync takes the cloud counters directly, clamped at 0.
			this.SessionsPlayed = Mathf.Max(0, newPublicSettings.SessionsPlayed);
			this.SetCoins(Mathf.Max(0, newPrivateSettings.Coins), "MergeNewCloudSetting|FirstSync");
		}

		// settings based on other classes
		localSettings.Private.LevelDatabaseState.MergeFromOther (newPrivateSettings.LevelDatabaseState, oldPrivateSettings == null ? null : oldPrivateSettings.LevelDatabaseState);
		// These state merges receive the incoming cloud state and, for most of them, the previous
		// cloud state as a baseline, which is null on the first sync. The last four receive no
		// baseline. They change local objects in place without saving.
		localSettings.Private.BoostManagerState.MergeOtherIntoThis (newPrivateSettings.BoostManagerState, oldPrivateSettings == null ? null : oldPrivateSettings.BoostManagerState);
		localSettings.Private.AchievementsManagerState.MergeOtherIntoThis (newPrivateSettings.AchievementsManagerState, oldPrivateSettings == null ? null : oldPrivateSettings.AchievementsManagerState);
		localSettings.Private.PresentsManagerState.MergeOtherIntoThis (newPrivateSettings.PresentsManagerState, oldPrivateSettings == null ? null : oldPrivateSettings.PresentsManagerState);
		localSettings.Private.VipManagerState.MergeOtherIntoThis (newPrivateSettings.VipManagerState, oldPrivateSettings == null ? null : oldPrivateSettings.VipManagerState);
		localSettings.Private.DailyQuestManagerState.MergeOtherIntoThis (newPrivateSettings.DailyQuestManagerState, oldPrivateSettings == null ? null : oldPrivateSettings.DailyQuestManagerState);
		localSettings.Private.TournamentManagerState.MergeOtherIntoThis (newPrivateSettings.TournamentManagerState, oldPrivateSettings == null ? null : oldPrivateSettings.TournamentManagerState);
		localSettings.Private.GateManagerState.MergeFromOther (newPrivateSettings.GateManagerState, oldPrivateSettings == null ? null : oldPrivateSettings.GateManagerState);
		localSettings.Private.ReengagementRewardsState.MergeFromOther (newPrivateSettings.ReengagementRewardsState, oldPrivateSettings == null ? null : oldPrivateSettings.ReengagementRewardsState);
		localSettings.Private.GameStatisticsState.MergeOtherIntoThis(newPrivateSettings.GameStatisticsState, oldPrivateSettings == null ? null : oldPrivateSettings.GameStatisticsState);
		localSettings.Private.FeatureManagerState.MergeFromOther(newPrivateSettings.FeatureManagerState);
		localSettings.Private.ThemeHuntManagerState.MergeOtherIntoThis(newPrivateSettings.ThemeHuntManagerState);
		localSettings.Private.MasteryChallengeManagerState.MergeOtherIntoThis(newPrivateSettings.MasteryChallengeManagerState);
		localSettings.Private.AdFreePeriodEndManagerState.MergeOtherIntoThis(newPrivateSettings.AdFreePeriodEndManagerState);
		
		localSettings.Private.LikeUsFreeBeeConsumed |= newPrivateSettings.LikeUsFreeBeeConsumed;
		localSettings.Private.IsPayingUser |= newPrivateSettings.IsPayingUser;
		localSettings.Private.IsSubscriptionSystemActivated |= newPrivateSettings.IsSubscriptionSystemActivated;
		localSettings.Private.IsNoAdsPackSystemActivated |= newPrivateSettings.IsNoAdsPackSystemActivated;

		// Writes both blobs even during batching, since the in-place merges above stored nothing.
		this.SaveLocalSettings ();
		// The merged copy becomes the baseline for later deltas and for LocalSettingsModified.
		this.CloudSettings = newSettings;
	}

	public bool DisableBackgroundMusic
	{
		get
		{
			// Kept as separate prefs entries outside both blobs, so these audio options are never
			// sent to or merged from the cloud.
			return SynetroPlayerPrefs.GetBool(PREFS_DISABLE_MUSIC, false);
		}
		set
		{
			SynetroPlayerPrefs.SetBool(PREFS_DISABLE_MUSIC, value);
		}
	}

	public bool DisableSoundEffects
	{
		get
		{
			return SynetroPlayerPrefs.GetBool(PREFS_DISABLE_SOUND, false);
		}
		set
		{
			SynetroPlayerPrefs.SetBool(PREFS_DISABLE_SOUND, value);
		}
	}
}
