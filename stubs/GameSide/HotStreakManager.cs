// Stands in for the maker's hot streak feature library (VelviNia.PuzzleGame.HotStreak); written in the game because it hands out the game's ItemAmount rewards.
using System.Collections.Generic;
using VelviNia.FeatureManager;
using VelviNia.Foundation;

namespace VelviNia.PuzzleGame.HotStreak
{
    /// <summary>
    /// While the hot streak feature runs, main-map levels won in a row raise the streak (up to
    /// MaxProgress); a lost level, or one left after a move, ends it. The streak's tier gives
    /// bonus boosters at the start of the next main-map level.
    /// </summary>
    public class HotStreakManager : FeatureTypeHandlerBase
    {
        public const string FeatureTypeName = "HotStreak";
        public const int MaxProgress = 6;

        /// <summary>
        /// Streak needed for each tier; tier 0 gives nothing.
        /// </summary>
        private static readonly int[] TierThresholds = { 0, 1, 3, 5 };

        private static readonly string[][] TierBonuses =
        {
            new string[0],
            new[] { "PowerPieces" },
            new[] { "PowerPieces", "PiecePainter" },
            new[] { "PowerPieces", "PiecePainter", "ColorDestroyer" }
        };

        public class HotStreakInstanceCustomData
        {
            [JsonSerializable("p")]
            public int Progress { get; set; }
        }

        /// <summary>
        /// Registers with the feature manager (which must exist) and listens to level ends.
        /// </summary>
        public HotStreakManager(GameEventManager gameEventManager) : base(FeatureTypeName)
        {
            gameEventManager.OnGameEvent += HandleGameEvent;
        }

        public bool IsHotStreakActive
        {
            get { return HasActiveFeature(); }
        }

        public int Progress
        {
            get
            {
                var data = CustomData;
                return data != null ? data.Progress : 0;
            }
        }

        public int CurrentTierIndex
        {
            get
            {
                int tier = 0;
                for (int i = 0; i < TierThresholds.Length; i++)
                {
                    if (Progress >= TierThresholds[i])
                    {
                        tier = i;
                    }
                }
                return IsHotStreakActive ? tier : 0;
            }
        }

        public List<ItemAmount> GetBonusForTier(int tierIndex)
        {
            var bonus = new List<ItemAmount>();
            if (!IsHotStreakActive || tierIndex < 0 || tierIndex >= TierBonuses.Length)
            {
                return bonus;
            }
            foreach (string itemId in TierBonuses[tierIndex])
            {
                bonus.Add(new ItemAmount { ItemId = itemId, Amount = 1 });
            }
            return bonus;
        }

        private HotStreakInstanceCustomData CustomData
        {
            get { return GetFeatureInstanceCustomData<HotStreakInstanceCustomData, object, object>(); }
        }

        private void HandleGameEvent(GameEvent e)
        {
            if (e.type != GameEventType.LevelEnded || !IsHotStreakActive)
            {
                return;
            }
            var result = e.context as GameView.GameResult;
            var session = ManagerRepository.Get<LevelSession>();
            if (result == null || session == null || !session.LevelProxy.IsNormalLevel())
            {
                return;
            }
            var data = CustomData;
            if (result.GameResultType == GameView.GameResult.ResultType.Won)
            {
                data.Progress = System.Math.Min(MaxProgress, data.Progress + 1);
            }
            else if (result.GameResultType == GameView.GameResult.ResultType.Lost || result.anyMoveMade)
            {
                data.Progress = 0;
            }
            else
            {
                return;
            }
            SaveFeatureState();
            RaiseFeatureUpdated();
        }
    }
}
