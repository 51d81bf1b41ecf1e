using System;
using System.Collections;
using System.Collections.Generic;

namespace Synetro
{
    public partial class MasteryChallengeManagerProvider : MasteryChallengeManager.IMasteryChallengeProvider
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

        /// <summary>
        /// Always returns null; callers that dereference the database get a null reference.
        /// </summary>
        public MasteryChallengeDatabase GetMasteryChallengeDatabase()
        {
            return null;
        }

        /// <summary>
        /// The popup, reward and map view members complete immediately and do nothing.
        /// </summary>
        public IEnumerator ShowStartPopup(bool isReminder)
        {
            yield break;
        }

        public IEnumerator ShowEndPopup()
        {
            yield break;
        }

        public IEnumerator ClaimReward(List<ItemAmount> rewardItems)
        {
            yield break;
        }

        public Type GetMapViewType()
        {
            return null;
        }
    }
}
