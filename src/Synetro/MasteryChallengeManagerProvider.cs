using System;
using System.Collections;
using System.Collections.Generic;

namespace Synetro
{
    public class MasteryChallengeManagerProvider : MasteryChallengeManager.IMasteryChallengeProvider
    {
        private ConfigurationManager configurationManager;

        /// <summary>
        /// The map popup manager argument is accepted but not stored; only the configuration
        /// manager is kept.
        /// </summary>
        public MasteryChallengeManagerProvider(MapPopupManager mapPopupManager, ConfigurationManager configurationManager)
        {
            this.configurationManager = configurationManager;
        }

        /// <summary>
        /// Reads straight from the private user settings, so whatever is written here persists with
        /// the rest of those settings.
        /// </summary>
        public MasteryChallengeManager.PersistableState PersistableState
        {
            get { return VelviNia.Foundation.ManagerRepository.Get<UserSettingsManager>().Private.MasteryChallengeManagerState; }
        }

        public MasteryChallengeConfig Config
        {
            get { return configurationManager.Config.MasteryChallengeConfig; }
        }

        public void SavePersistableState()
        {
            VelviNia.Foundation.ManagerRepository.Get<UserSettingsManager>().SaveLocalPrivateUserSettings();
        }

        /// <summary>
        /// One database holds every challenge set; the manager's current set picks the levels in it.
        /// </summary>
        public MasteryChallengeDatabase GetMasteryChallengeDatabase(GoalType goalType)
        {
            return Database.MasteryChallengeDatabase;
        }

        /// <summary>
        /// The set of a goal type is the position of its entry in the configured level
        /// requirements; -1 when the goal type has no entry or the database has no such set.
        /// </summary>
        public int GetSetId(GoalType goalType)
        {
            List<MasteryChallengeLevelRequirements> requirements = Config.MasteryChallengeLevelRequirements;
            if (requirements == null)
            {
                return -1;
            }
            for (int i = 0; i < requirements.Count; i++)
            {
                if (requirements[i].GoalType == goalType.ToString())
                {
                    return i < Database.MasteryChallengeDatabase.NumberOfAvailableLevels ? i : -1;
                }
            }
            return -1;
        }

        public IEnumerator ShowStartPopup()
        {
            yield return UIViewManager.Instance.ShowView<MasteryChallengeStartView>().WaitForClose();
        }

        public IEnumerator ShowEndPopup()
        {
            yield return UIViewManager.Instance.ShowView<MasteryChallengeEndView>().WaitForClose();
        }

        /// <summary>
        /// The items are granted before the reward view opens, so closing the view keeps them.
        /// </summary>
        public IEnumerator ClaimReward(List<ItemAmount> rewardItems)
        {
            if (rewardItems != null)
            {
                SingletonAsset<ItemDatabase>.Instance.GiveItems(rewardItems, "MasteryChallenge|Reward");
            }
            yield return UIViewManager.Instance.ShowView<MasteryChallengeRewardView>(rewardItems).WaitForClose();
        }

        public void ShowMapView(GoalType goalType)
        {
            UIViewManager.Instance.FadeAndSwitchView<MasteryChallengeBusyBeeMapView>();
        }
    }
}
