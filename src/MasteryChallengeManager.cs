/*
 * Runs a server-scheduled challenge. It holds the active goal type and set id, reads and writes
 * per-set progress through the injected provider, and decides when the start popup may show, when
 * the feature ends and what the timer text says. A single instance comes from CreateInstance, and
 * the nested PersistableState reaches back through Instance, so its progress, save and reset calls
 * need CreateInstance to have returned. Local state is refreshed on construction, on server
 * feature updates, after level database updates and after merges. Progress is the farthest
 * completed zero-based level index, with -1 meaning none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Synetro;

public class MasteryChallengeManager
{
    /// <summary>
    /// Every FeatureManager call, and the persisted state's feature name, use this one key.
    /// </summary>
    public const string FEATURE_NAME = "CHANGE-ME-WHEN-IMPLEMENTED";

    private IMasteryChallengeProvider provider;
    /// <summary>
    /// Only UpdateLocalState sets this and only Reset clears it. While it is false, ShouldStart
    /// refuses and the timer text skips the levels-left count.
    /// </summary>
    private bool isInitialized;
    /// <summary>
    /// Can be -1 when the provider has no set for the goal type, in which case TryToEndFeature ends
    /// a running feature.
    /// </summary>
    private int activeSetId;
    private GoalType activeGoalType;

    /// <summary>
    /// Subscribes to the passed feature manager's server updates and lets it read the persisted
    /// state. When FeatureManager.Instance already marks the feature active, it restores the goal
    /// type and set from the saved running feature. Instance is assigned only after this returns.
    /// </summary>
    private MasteryChallengeManager(FeatureManager featureManager, IMasteryChallengeProvider pProvider)
    {
        provider = pProvider;
        featureManager.OnReceivedFeaturesFromServer += OnReceivedFeaturesFromServer;

        featureManager.RegisterFeaturePersistableStataRetriever(() => provider.PersistableState);

        if (FeatureManager.Instance.IsFeatureActiveOnClient(FEATURE_NAME))
        {
            UpdateLocalState();
        }
    }

    public static MasteryChallengeManager Instance { get; private set; }

    /// <summary>
    /// Returns -1 when no level of the current set is completed.
    /// </summary>
    public int GetFarthestCompletedLevel
    {
        get
        {
            return provider.PersistableState.GetActiveFarthestProgressLevel();
        }
    }

    /// <summary>
    /// The current set's level count comes from its metadata, and is -1 when that metadata is not
    /// GateMetaData.
    /// </summary>
    public int GetActiveLevelsCount
    {
        get
        {
            var db = this.GetMasteryChallengeDatabase;
            var metaData = db.GetLevelMetaData(CurrentSetId) as GateMetaData;

            if (metaData == null)
            {
                return -1;
            }

            return metaData.levelCount;
        }
    }

    /// <summary>
    /// The level after the farthest completed one, so from -1 this is level 0.
    /// </summary>
    public LevelProxy GetNextLevel
    {
        get { return provider.GetMasteryChallengeDatabase(CurrentGoalType).GetLevel(GetFarthestCompletedLevel + 1); }
    }

    public MasteryChallengeDatabase GetMasteryChallengeDatabase
    {
        get
        {
            return provider.GetMasteryChallengeDatabase(CurrentGoalType);
        }
    }

    public PersistableState GetPersistableState
    {
        get
        {
            return provider.PersistableState;
        }
    }

    public MasteryChallengeConfig Config
    {
        get { return provider.Config; }
    }

    public GoalType CurrentGoalType
    {
        get { return activeGoalType;  }
    }

    public int CurrentSetId
    {
        get { return activeSetId; }
    }

    /// <summary>
    /// Throws on a null feature manager and on any second call.
    /// </summary>
    public static void CreateInstance(FeatureManager featureManager, IMasteryChallengeProvider pProvider)
    {
        if (featureManager == null)
        {
            throw new ArgumentNullException();
        }

        if (Instance != null)
        {
            throw new Exception("MasteryChallengeManager Instance already exists!");
        }

        Instance = new MasteryChallengeManager(featureManager, pProvider);
    }

    /// <summary>
    /// Acts only when the feature is not yet active on the client. For each scheduled entry with
    /// this feature's name, it parses the goal type from the entry's meta. When the provider maps
    /// that goal type to a set id of 0 or more, it makes that set active and resets its progress to
    /// -1. With no matching entry, or a set id of -1, nothing changes.
    /// </summary>
    private void OnReceivedFeaturesFromServer()
    {
        if (FeatureManager.Instance.IsFeatureActiveOnClient(FEATURE_NAME))
        {
            return;
        }

        var allActiveFeatures = FeatureManager.Instance.GetAllActiveFeatures();
        for (int i = 0; i < allActiveFeatures.Count; ++i)
        {
            FeatureManager.FeatureScheduleInfo feature = allActiveFeatures[i];
            if (feature.Name == FEATURE_NAME)
            {
                // set up progress for level database etc.
                string goalTypeStr = (string)feature.Meta["goalType"];
                GoalType goalType = ParseGoalType(goalTypeStr);

                int setId = provider.GetSetId(goalType);
                if (setId >= 0)
                {
                    UpdateLocalState(goalType);
                    provider.PersistableState.Initialize(goalType, setId);
                }
            }
        }
    }

    /// <summary>
    /// Checks in order: the config switch, that local state is set up, that the player's farthest
    /// unlocked level number meets the requirement for the current goal type, and then the feature
    /// manager's own schedule check. The requirement is int.MaxValue when no entry matches, which
    /// always fails.
    /// </summary>
    public bool ShouldStart()
    {
        if (!Config.FeatureEnabled)
        {
            return false;
        }

        if (!isInitialized)
        {
            return false;
        }

        if (PuzzleGame.PlayerState.FarthestUnlockedLevelHumanNumber < this.GetLevelRequired())
        {
            return false;
        }

        return FeatureManager.Instance.ShouldStart(FEATURE_NAME);
    }

    private void UpdateLocalState()
    {
        // Falls back to "Default", which ParseGoalType maps to Gate, unless the saved running
        // feature is running and carries a goalType in its meta.
        var goalTypeStr = "Default";

        var persistableState = this.GetPersistableState;
        if (persistableState.RunningFeature != null && persistableState.RunningFeature.IsRunning)
        {
            goalTypeStr = (string)persistableState.RunningFeature.Meta["goalType"];
        }

        UpdateLocalState(ParseGoalType(goalTypeStr));
    }

    /// <summary>
    /// The set id comes from the provider and may be -1, yet the manager still counts as
    /// initialised.
    /// </summary>
    private void UpdateLocalState(GoalType goalType)
    {
        this.activeGoalType = goalType;
        this.activeSetId = provider.GetSetId(goalType);

        this.isInitialized = true;
    }

    /// <summary>
    /// Ends the feature only when no set exists for the current goal type and the saved state is
    /// active on the client, so a challenge whose set is missing from the level data is stopped.
    /// </summary>
    private void TryToEndFeature()
    {
        if (this.CurrentSetId < 0 && FeatureManager.Instance.IsFeatureActiveOnClient(this.GetPersistableState))
        {
            FeatureManager.Instance.EndFeature(FEATURE_NAME);
        }
    }

    /// <summary>
    /// Only the two listed names map to their own goal types. Any other string, including
    /// "Default", yields Gate, and matching is exact and case-sensitive.
    /// </summary>
    private GoalType ParseGoalType(string goalTypeStr)
    {
        switch (goalTypeStr)
        {
            case "HitPowerPieceByOtherPowerPiece":
                return GoalType.HitPowerPieceByOtherPowerPiece;

            case "ConnectPowerPieces":
                return GoalType.ConnectPowerPieces;
        }

        return GoalType.Gate;
    }

    /// <summary>
    /// Re-derives the goal type and set id after level data changes. The set id may now be -1, and
    /// in that case the feature is ended.
    /// </summary>
    public void RefreshAfterLevelDatabaseUpdate()
    {
        if (FeatureManager.Instance.IsFeatureActiveOnClient(FEATURE_NAME))
        {
            UpdateLocalState();
            TryToEndFeature();
        }
    }

    /// <summary>
    /// Returns the LevelRequired of the first entry whose goal type parses to the current one.
    /// Unknown names parse to Gate, so such an entry also matches when the current goal type is
    /// Gate.
    /// </summary>
    private int GetLevelRequired()
    {
        for (int i = 0; i < this.Config.MasteryChallengeLevelRequirements.Count; i++)
        {
            var levelRequirement = this.Config.MasteryChallengeLevelRequirements[i];
            var goalType = ParseGoalType(levelRequirement.GoalType);
            if (goalType == this.CurrentGoalType)
            {
                return levelRequirement.LevelRequired;
            }
        }

        return int.MaxValue;
    }

    /// <summary>
    /// True only when the config enables the challenge, the saved state is active on the client,
    /// and its running feature has started and not ended.
    /// </summary>
    public bool IsMasteryChallengeActive
    {
        get
        {
            if (!Config.FeatureEnabled)
            {
                return false;
            }

            if (!FeatureManager.Instance.IsFeatureActiveOnClient(GetPersistableState))
            {
                return false;
            }

            if (!FeatureManager.Instance.IsFeatureStarted(GetPersistableState.RunningFeature))
            {
                return false;
            }

            if (FeatureManager.Instance.IsFeatureEnded(GetPersistableState.RunningFeature))
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// While the challenge is active and time remains, more than 24 hours shows whole days: 90000
    /// seconds is 25 hours and gives "1 day", while 180000 seconds is 50 hours and gives 2 plus "
    /// days". Up to 24 hours shows hh:mm:ss, so 3725 seconds gives "01:02:05" and 86400 gives
    /// "24:00:00".
    /// </summary>
    public string GetTimeRemainingAsString()
    {
        if (IsMasteryChallengeActive)
        {
            int remainingSecs = FeatureManager.Instance.SecondsLeftToEnd(FEATURE_NAME);

            if (remainingSecs > 0)
            {
                int hours = remainingSecs / 3600;
                int min = (remainingSecs % 3600) / 60;
                int sec = (remainingSecs % 3600) % 60;

                if (hours > 24)
                {
                    if (hours < 48)
                    {
                        return L._("1 day");
                    }
                    else
                    {
                        return (hours / 24) + L._(" days");
                    }
                }
                else
                {
                    return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, min, sec);
                }
            }
        }

        // Otherwise the text depends on the levels left after the next one. With 10 levels and
        // level 8 completed, 10 - (8 + 1) = 1 gives "Last Chance!". Any other count, or an
        // uninitialised manager, gives "Ended".
        int levelsLeft = 0;
        if (isInitialized)
        {
            levelsLeft = GetActiveLevelsCount - (GetFarthestCompletedLevel + 1);
        }

        return levelsLeft == 1 ? L.Get("Last Chance!") : L.Get("Ended");
    }

    /// <summary>
    /// Indices are zero-based, so the event is complete when the farthest completed index is the
    /// last one, for example index 9 of 10 levels.
    /// </summary>
    public bool IsEventCompleted
    {
        get
        {
            return GetFarthestCompletedLevel == this.GetActiveLevelsCount - 1;
        }
    }

    public IEnumerator ClaimRewards()
    {
        yield return provider.ClaimReward(this.Config.RewardPackage.Items);

        // The feature ends only after the provider's reward coroutine finishes.
        FeatureManager.Instance.EndFeature(FEATURE_NAME);
    }

    public IEnumerator ShowStartView()
    {
        yield return provider.ShowStartPopup();
    }

    public IEnumerator ShowEndView()
    {
        yield return provider.ShowEndPopup();
    }

    public void ShowMapView()
    {
        provider.ShowMapView(this.CurrentGoalType);
    }

    public void LevelCompleted(LevelProxy levelProxy)
    {
        // Progress only grows, so replaying an earlier level keeps it.
        provider.PersistableState.SetActiveFarthestProgressLevel(Math.Max(levelProxy.Index, GetFarthestCompletedLevel));
        // Persists at once through the provider.
        Save();
    }

    public void Save()
    {
        provider.SavePersistableState();
    }

    /// <summary>
    /// Clears the start date and running feature and marks the manager uninitialised, so
    /// ShouldStart fails until local state is refreshed. Progress entries are kept.
    /// </summary>
    private void Reset()
    {
        var persistableState = this.GetPersistableState;
        persistableState.ClientStartDate = DateHelper.DefaultTime;
        persistableState.RunningFeature = new FeatureManager.FeatureScheduleInfo();
        isInitialized = false;
        Save();
    }

    /// <summary>
    /// Saved per-user challenge data. Progress maps keys such as "ConnectPowerPieces_0" to the
    /// farthest completed level index.
    /// </summary>
    public class PersistableState : FeatureManager.IRunningFeaturePersistableState
    {
        /// <summary>
        /// Raised after every merge, whatever the merge result.
        /// </summary>
        public Action OnStartDateChanged;

        public PersistableState()
        {
            ClientStartDate = DateHelper.DefaultTime;
            RunningFeature = new FeatureManager.FeatureScheduleInfo();
            Progress = new Dictionary<string, int>();
        }

        [JsonSerializable("pro", typeof(int))]
        public Dictionary<string, int> Progress { get; set; }

        [JsonSerializable("csd")]
        public DateTime ClientStartDate { get; set; }

        [JsonSerializable("rf")]
        public FeatureManager.FeatureScheduleInfo RunningFeature { get; set; }

        /// <summary>
        /// Starts a set fresh: its progress becomes -1, so level 0 is the next to play, and the
        /// state is saved.
        /// </summary>
        public void Initialize(GoalType goalType, int setId)
        {
            string key = ConstructProgressKey(goalType, setId);
            Progress[key] = -1;
            Save();
        }

        /// <summary>
        /// ConnectPowerPieces and 0 give "ConnectPowerPieces_0", so each set of each goal type
        /// keeps its own progress.
        /// </summary>
        public string ConstructProgressKey(GoalType goalType, int setId)
        {
            return string.Format("{0}_{1}", goalType, setId);
        }

        /// <summary>
        /// Writes under the manager's current goal type and set, so UpdateLocalState must already
        /// have selected the right set.
        /// </summary>
        public void SetActiveFarthestProgressLevel(int levelId)
        {
            Progress[ConstructProgressKey(MasteryChallengeManager.Instance.CurrentGoalType, MasteryChallengeManager.Instance.CurrentSetId)] = levelId;
        }

        public int GetActiveFarthestProgressLevel()
        {
            // A key never initialised or merged in reads as -1, no level completed yet.
            int level;
            return Progress.TryGetValue(ConstructProgressKey(MasteryChallengeManager.Instance.CurrentGoalType, MasteryChallengeManager.Instance.CurrentSetId), out level) ? level : -1;
        }

        /// <summary>
        /// Equal counts, plus every key of other being found here with the same value, means both
        /// dictionaries hold the same pairs.
        /// </summary>
        public bool DataEquals(PersistableState other)
        {
            // Compare client start date
            if (ClientStartDate != other.ClientStartDate)
            { return false; }
            // Check running feature info
            if (!RunningFeature.Equals(other.RunningFeature))
            {
                return false;
            }

            // check progress dictionaries
            if (Progress.Count != other.Progress.Count)
            {
                return false;
            }
            foreach (KeyValuePair<string, int> entry in other.Progress)
            {
                if (!Progress.ContainsKey(entry.Key))
                {
                    return false;
                }

                if (Progress[entry.Key] != entry.Value)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// TakeLocal keeps this state unchanged. TakeOther and Merge both fold the other progress
        /// in by maximum, then refresh the goal type, the set id and the end check.
        /// </summary>
        public void MergeOtherIntoThis(PersistableState other)
        {
            FeatureMergeUtil.Merge(this, other, (result) =>
            {
                switch (result.MergeResult)
                {
                    case FeatureMergeUtil.MergeResult.TakeLocal:
                        break;

                    case FeatureMergeUtil.MergeResult.TakeOther:
                        this.MergeProgress(other);
                        MasteryChallengeManager.Instance.UpdateLocalState();
                        MasteryChallengeManager.Instance.TryToEndFeature();
                        break;

                    case FeatureMergeUtil.MergeResult.Merge:
                        this.MergeProgress(other);
                        MasteryChallengeManager.Instance.UpdateLocalState();
                        MasteryChallengeManager.Instance.TryToEndFeature();
                        break;
                }
            });

            if (OnStartDateChanged != null)
                OnStartDateChanged();
        }

        /// <summary>
        /// For each key, the higher level wins, so local 3 and other 5 give 5. Keys found only in
        /// other are added.
        /// </summary>
        private void MergeProgress(PersistableState other)
        {
            foreach (KeyValuePair<string, int> entry in other.Progress)
            {
                if (this.Progress.ContainsKey(entry.Key))
                {
                    this.Progress[entry.Key] = Math.Max(this.Progress[entry.Key], other.Progress[entry.Key]);
                }
                else
                {
                    this.Progress.Add(entry.Key, entry.Value);
                }
            }
        }

        public string GetFeatureName()
        {
            return MasteryChallengeManager.FEATURE_NAME;
        }

        public void Save()
        {
            MasteryChallengeManager.Instance.Save();

        }
        public void Reset()
        {
            MasteryChallengeManager.Instance.Reset();
        }
    }

    /// <summary>
    /// Everything the manager takes from outside: stored state, config, level data, views and set
    /// ids.
    /// </summary>
    public interface IMasteryChallengeProvider
    {
        PersistableState PersistableState { get; }

        MasteryChallengeConfig Config { get; }

        void SavePersistableState();

        MasteryChallengeDatabase GetMasteryChallengeDatabase(GoalType goalType);

        IEnumerator ShowStartPopup();

        IEnumerator ShowEndPopup();

        IEnumerator ClaimReward(List<ItemAmount> rewardItems);

        void ShowMapView(GoalType goalType);

        /// <summary>
        /// Returns -1 when the goal type has no set, which the manager treats as no challenge.
        /// </summary>
        int GetSetId(GoalType goalType);
    }
}
