/*
 * Tracks achievement progress. Every game event from GameEventManager is checked against each
 * mission in the database, and a matching event advances progress kept in the user settings state
 * according to the mission's threshold rule. When progress reaches the threshold, the state is
 * saved, a notification view is shown and OnMissionComplete fires. Reward amounts and types are
 * looked up by mission ID in AchievementsConfig. The nested PersistableState holds progress per
 * mission ID and the list of claimed IDs, and it can merge or compare two copies.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Fibers;
using JetBrains.Annotations;
using VelviNia.Foundation;
using UnityEngine;

public class AchievementsManager
{
    /// <summary>
    /// Raised when an event brings a mission's progress to its threshold, after saving and showing
    /// the notification, and also raised by TestAchievement.
    /// </summary>
    public Action<MissionDefinition> OnMissionComplete;
    
    private readonly MissionDatabase database;
    private readonly Synetro.ConfigurationManager configurationManager;
    
    /// <summary>
    /// Subscribes to game events and then runs the migration, which reads the farthest completed
    /// level from MainProgressionManager.Instance during construction.
    /// </summary>
    public AchievementsManager(MissionDatabase database, GameEventManager gameEventManager, UserSettingsManager mgr, Synetro.ConfigurationManager configurationManager)
    {
        this.database = database;
        this.configurationManager = configurationManager;

        gameEventManager.OnGameEvent += HandleGameEvent;

        MigrateBrokenLevelCompleteData();
    }
    
    /// <summary>
    /// Applies only to unclaimed missions with objective 1. If such a mission has any progress, or
    /// the farthest completed level number already meets its threshold, its progress is overwritten
    /// with that level number. For example, threshold 20, level 25 and no progress gives 25, so the
    /// mission reads complete; threshold 20, level 12 and progress 3 gives 12.
    /// </summary>
    void MigrateBrokenLevelCompleteData()
    {
        // bug existed for a while where some level completion missions did not save progress correctly if you completed them in the level they started
        // so for users that completed the enough levels in the past they'll have the reward claimable but the progress bar will be wrong

        int completedHumanNumber = VelviNia.PuzzleGame.MainLevels.MainProgressionManager.Instance.GetFarthestCompletedLevelHumanNumber();
        foreach (var achievementMissionDefinition in database.missions)
        {
            bool alreadyClaimed = ManagerRepository.Get<UserSettingsManager>().AchievementsManagerState.GetMissionClaim(achievementMissionDefinition.id);
            if (!alreadyClaimed)
            {
                if (achievementMissionDefinition.objective == 1)
                {
                    int missionProgress = ManagerRepository.Get<UserSettingsManager>().AchievementsManagerState.GetMissionProgress(achievementMissionDefinition.id);
                    bool requirementIsMet = completedHumanNumber >= achievementMissionDefinition.objectiveThreshold;
                    
                    if (missionProgress > 0 || requirementIsMet)
                    {
                        missionProgress = completedHumanNumber; 
                        ManagerRepository.Get<UserSettingsManager>().AchievementsManagerState.SetMissionProgress(achievementMissionDefinition.id, missionProgress);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every event is offered to every mission and EvaluateMission does all the filtering, so one
    /// event can advance several missions.
    /// </summary>
    public void HandleGameEvent(GameEvent e)
    {
        foreach (MissionDefinition missionDefinition in database.missions)
        {
            EvaluateMission(e, missionDefinition);
        }
    }

    public int TotalNumberOfMissions()
    {
        return database.missions.Count;
    }
    
    public MissionDefinition GetMissionDefinition(int index)
    {
        return database.missions[index];
    }
    
    
    /// <summary>
    /// Clears the stored progress of unfinished missions flagged withinSameGame, so their counts
    /// restart each game. Missions already at or past their threshold keep their progress and stay
    /// complete.
    /// </summary>
    public void BeginGameSession()
    {
        // Reset progress of within same game missions
        foreach (MissionDefinition missionDefinition in database.missions)
        {
            int progress = ManagerRepository.Get<UserSettingsManager>().AchievementsManagerState.GetMissionProgress(missionDefinition.id);
            if (progress >= missionDefinition.objectiveThreshold)
            {
                continue;
            }
            
            if (missionDefinition.withinSameGame)
            {
                ManagerRepository.Get<UserSettingsManager>().AchievementsManagerState.ClearMissionProgress(missionDefinition.id);
            }
        }
    }
    
    /// <summary>
    /// Counts missions whose progress meets the threshold but whose ID is not yet in the claims
    /// list.
    /// </summary>
    public int GetTotalUnclaimedMissions()
    {
        int total = 0;
        foreach (MissionDefinition missionDefinition in database.missions)
        {
            bool claimed = ManagerRepository.Get<UserSettingsManager>().AchievementsManagerState.GetMissionClaim(missionDefinition.id);
            if (IsMissionCompleted(missionDefinition) && !claimed) 
            {
                total++;
            }
        }
        return total;
    }
    
    public int GetTotalCompletedMissions()
    {
        int total = 0;
        foreach (MissionDefinition missionDefinition in database.missions)
        {
            if (IsMissionCompleted(missionDefinition))
            {
                total++;
            }
        }
        return total;
    }
    
    /// <summary>
    /// Searches the config list linearly by ID. The first match wins, and an unknown ID yields 0.
    /// </summary>
    public int GetReward(string id)
    {
        var achievements = configurationManager.GetConfig<AchievementsConfig>().Achievements;
        foreach (var ai in achievements)
        {
          if (ai.ID == id)
          {
            return ai.Reward;
          }
        }
        return 0;
    }

    /// <summary>
    /// Uses the same lookup as GetReward, and an unknown ID falls back to Coin.
    /// </summary>
    public AchievementRewardType GetMissionRewardType(string id)
    {
      var achievements = configurationManager.GetConfig<AchievementsConfig>().Achievements;
      foreach (var ai in achievements)
      {
        if (ai.ID == id)
        {
          return ai.Type;
        }
      }
      return AchievementRewardType.Coin;
    }
    
    public int GetLevelUnlockedRequiredForNotification()
    {
        return configurationManager.GetConfig<AchievementsConfig>().LevelUnlockedRequiredForNotification;
    }

    /// <summary>
    /// The filters run in order: the event type must equal the objective, the session must be
    /// Playing when onlyWhenPlaying is set, and progress must still be below the threshold. So a
    /// finished mission never changes or completes again until its progress is cleared.
    /// </summary>
    public void EvaluateMission(GameEvent e, MissionDefinition definition)
    {
        // Filter on event type
        if (definition.objective != (int)e.type)
        {
            return;
        }

        // Filter on playing state
        if(definition.onlyWhenPlaying && ManagerRepository.Get<LevelSession>().State != LevelSession.SessionState.Playing)
        {
            return;
        }


        // Filter on procress
        int currentProgress = ManagerRepository.Get<UserSettingsManager>().AchievementsManagerState.GetMissionProgress(definition.id);
        if (currentProgress >= definition.objectiveThreshold)
        {
            return;
        }

        // With threshold 5: NumberOfEvents goes from 4 to 5 on any event; ValueAccumulatedInEvents
        // with progress 3 and value 4 gives 7; ValueInSingleEvent takes 9 as it is;
        // ValueInSingleEventExact ignores 9 but takes 2, which a later 5 replaces.
        switch (definition.thresholdType)
        {
            case MissionDefinition.ThresholdType.ValueInSingleEventExact:
                // A value past the threshold misses the exact mark and leaves progress as it was.
                if (e.value > definition.objectiveThreshold)
                {
                    return;
                }
                currentProgress = e.value;
                break;
            case MissionDefinition.ThresholdType.ValueInSingleEvent:
                currentProgress = e.value;
                break;
            case MissionDefinition.ThresholdType.ValueAccumulatedInEvents:
                currentProgress += e.value;
                break;
            case MissionDefinition.ThresholdType.NumberOfEvents:
                currentProgress++;
                break;
        }

        // Progress is written to the state even when it does not complete the mission, but only
        // completion leads to Save.
        ManagerRepository.Get<UserSettingsManager>().AchievementsManagerState.SetMissionProgress(definition.id, currentProgress);

        // Because values above the threshold already returned, equality here means this event's
        // value was exactly the threshold.
        if (definition.thresholdType == MissionDefinition.ThresholdType.ValueInSingleEventExact)
        {
            if (currentProgress == definition.objectiveThreshold)
            {
                MissionDidComplete(definition);
            }
        }
        else
        {
            if (currentProgress >= definition.objectiveThreshold)
            {
                MissionDidComplete(definition);
            }
        }
    }
    
    /// <summary>
    /// Returns progress as a fraction from 0 to 1 for display: 3 of 4 gives 0.75, and 6 of 4 is
    /// clamped to 1. A threshold of 0 or less returns 0, which avoids dividing by zero.
    /// </summary>
    public float GetMissionProgress(MissionDefinition definition)
    {
        int achievementProgress = ManagerRepository.Get<UserSettingsManager>().AchievementsManagerState.GetMissionProgress(definition.id);
        float progressThreshold = definition.objectiveThreshold;
        
        if (progressThreshold > 0)
        {
            float value = (float)achievementProgress / progressThreshold;
            return Mathf.Clamp(value, 0, 1);
        }
        return 0;
    }

    /// <summary>
    /// A threshold of 0 counts as completed even with no stored progress, because a missing entry
    /// reads as 0.
    /// </summary>
    public bool IsMissionCompleted(MissionDefinition definition)
    {
        int achievementProgress = ManagerRepository.Get<UserSettingsManager>().AchievementsManagerState.GetMissionProgress(definition.id);
        return achievementProgress >= definition.objectiveThreshold;
    }

    /// <summary>
    /// Tries to set the claimed flag for the given <paramref name="mission"/>.
    /// </summary>
    /// <remarks>
    /// This should be called after a valid claim. If the mission was claimed before,
    /// nothing happens.
    /// </remarks>
    /// <param name="mission">The mission to set the claimed flag for.</param>
    public void ClaimMission(MissionDefinition mission)
    {
        // Save runs every time, including on a repeat claim.
        ManagerRepository.Get<UserSettingsManager>().AchievementsManagerState.SetMissionClaim(mission.id);
        Save();
    }

    /// <summary>
    /// Saves before showing the notification and raising the event, so stored progress already
    /// includes this completion when listeners react.
    /// </summary>
    private void MissionDidComplete(MissionDefinition definition)
    {
        Save();
        
        UIViewManager.Instance.ShowView<AchievementsNotificationView>(definition);
        
        OnMissionComplete?.Invoke(definition);
    }
    
    private void Save()
    {
        // Assigning the state back to itself is the only persisting step in this class, and both
        // ClaimMission and MissionDidComplete depend on it.
        ManagerRepository.Get<UserSettingsManager>().AchievementsManagerState = ManagerRepository.Get<UserSettingsManager>().AchievementsManagerState; // save
    }

    /// <summary>
    /// Forces the completion path (save, notification, event) for a mission looked up in
    /// Database.AchievementsDatabase, without touching its progress. An ID that is not found does
    /// nothing.
    /// </summary>
    public void TestAchievement(string testId)
    {
        MissionDefinition missionDefinition = Database.AchievementsDatabase.Get(testId);
        if (missionDefinition != null)
        {
            MissionDidComplete(missionDefinition);
        }
    }
    
    /// <summary>
    /// Serialized progress and claims, keyed by mission ID under the short names prg and clm.
    /// </summary>
    public class PersistableState
    {
                          
        public PersistableState()
        {
            MissionProgressions = new Dictionary<string, int>();
            MissionClaims = new List<string>();
        }

        /// <summary>
        /// Performs a union merge: keys only in other are copied, shared keys keep the larger
        /// value, and claims are added without duplicates. For example, this {a:3} merged with
        /// other {a:5, b:1} gives {a:5, b:1}.
        /// </summary>
        public void MergeOtherIntoThis(AchievementsManager.PersistableState other, AchievementsManager.PersistableState otherOld)
        {
            foreach (var kv in other.MissionProgressions)
            {
                if (!MissionProgressions.ContainsKey(kv.Key))
                {
                    MissionProgressions.Add(kv.Key, kv.Value);
                }
                else
                {
                    // accept highest progression from other and this
                    this.MissionProgressions[kv.Key] = Mathf.Max(kv.Value, this.MissionProgressions[kv.Key]);
                }
            }
            
            foreach (var claim in other.MissionClaims)
            {
                if (!MissionClaims.Contains(claim))
                {
                    MissionClaims.Add(claim);
                }
            }
        }
        
        /// <summary>
        /// Compares without regard to order. Counts must match, then every entry of other must
        /// exist here with the same value; after their own count check, claims are compared by
        /// membership.
        /// </summary>
        public bool DataEqual(AchievementsManager.PersistableState other)
        {
            if (MissionProgressions.Count != other.MissionProgressions.Count)
            {
                return false;
            }
            foreach (var kv in other.MissionProgressions)
            {
                if (!MissionProgressions.ContainsKey(kv.Key))
                {
                    return false;
                }
                if (MissionProgressions[kv.Key] != kv.Value)
                {
                    return false;
                }
            }
            if (MissionClaims.Count != other.MissionClaims.Count)
            {
                return false;
            }
            foreach (var claim in other.MissionClaims)
            {
                if (!MissionClaims.Contains(claim))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A missing ID reads as 0, the same as having no progress.
        /// </summary>
        public int GetMissionProgress(string missionId)
        {
            if (!MissionProgressions.ContainsKey(missionId))
            {
                return 0;
            }
            return MissionProgressions[missionId];
        }
        
        public void SetMissionProgress(string missionId, int progress)
        {
            MissionProgressions[missionId] = progress;
        }
                
        /// <summary>
        /// Removing the key makes later reads return 0 and makes IsMissionCompleted false for any
        /// positive threshold.
        /// </summary>
        public void ClearMissionProgress(string missionId)
        {
            if (MissionProgressions.ContainsKey(missionId))
            {
                MissionProgressions.Remove(missionId);
            }
        }
        
        public bool GetMissionClaim(string missionId)
        {
            return MissionClaims.Contains(missionId);
        }
        
        public void SetMissionClaim(string missionId)
        {
            if (!MissionClaims.Contains(missionId))
            {
                MissionClaims.Add(missionId);
            }
        }
        

        [JsonSerializable("prg", typeof(int))]
        public Dictionary<string, int> MissionProgressions { get; set; }
        
        [JsonSerializable("clm", typeof(string))]
        public List<string> MissionClaims { get; set; }
    }
}
