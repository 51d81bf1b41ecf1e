/*
 * Connects re-engagement rewards to the game. It keeps state in user settings, reads config,
 * grants items and drives the current gate. It also turns level-solved game events into a
 * level-complete event that carries a zero-based level index. The event subscription is made in
 * the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using VelviNia.PuzzleGame.ReengagementRewards;
using Synetro.Gates;

namespace Synetro
{
    public class ReengagementRewardManagerProvider : IReengagementDataProvider
    {
        readonly UserSettingsManager userSettingsManager;
        readonly ConfigurationManager configurationManager;
        readonly GateManager gateManager;
        readonly ItemDatabase itemDatabase;
        readonly GateHelper gateHelper = new GateHelper();

        public ReengagementRewardManagerProvider(UserSettingsManager userSettingsManager, ConfigurationManager configurationManager, ItemDatabase itemDatabase, GateManager gateManager, GameEventManager gameEventManager)
        {
            this.userSettingsManager = userSettingsManager;
            this.configurationManager = configurationManager;
            this.itemDatabase = itemDatabase;
            this.gateManager = gateManager;

            gameEventManager.OnGameEvent += OnGameEvent;
        }

        public PersistableState PersistableState
        {
            get { return userSettingsManager.ReengagementRewardsState; }
        }

        public Config Config
        {
            get { return configurationManager.Config.ReengagementRewardsConfig; }
        }

        public void Save()
        {
            userSettingsManager.SaveLocalPrivateUserSettings();
        }

        public void Reset()
        {
            // Replaces the state with a fresh one without saving, so a later Save is needed to
            // persist it.
            userSettingsManager.ReengagementRewardsState = new PersistableState();
        }

        public void ClaimReward(List<ItemAmount> configReward)
        {
            itemDatabase.GiveItems(configReward);
        }

        public IEnumerator UnlockCurrentGate()
        {
            // Hands the fiber an OnExit object wrapping the start of the unlocked progression,
            // then unlocks the gate.
            yield return new Fiber.OnExit(() => gateHelper.StartDoUnlockedProgression());
            gateManager.UnlockGate();
        }

        public void UpdateGate(int levelIndex)
        {
            gateManager.UpdateGate();
        }

        public LevelProxy GetCurrentGate()
        {
            return gateManager.GetCurrentGate();
        }

        public event Action<int> OnLevelComplete;

        /// <summary>
        /// Ignores every event but LevelSolved. The event's value is a human level number, and it
        /// is converted to an index before subscribers are called. With no subscribers, no
        /// conversion happens.
        /// </summary>
        void OnGameEvent(GameEvent gameEvent)
        {
            if (gameEvent.type != GameEventType.LevelSolved)
            {
                return;
            }

            if (OnLevelComplete != null)
            {
                int levelIndex = MainLevelDatabaseUtility.GetIndexFromHumanNumber(gameEvent.value);
                OnLevelComplete(levelIndex);
            }
        }
    }
}
