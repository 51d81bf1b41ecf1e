/*
 * Decides whether to offer a special continue after a level failure, using a config for the
 * required fail count and a percentage chance. Both values are read fresh from
 * ConfigurationManager on each property access. IsAvailable checks config, fail count, level
 * state, booster unlock and goal type in turn. The first fully qualifying call always succeeds and
 * records that in player prefs. Later calls use a random roll.
 */
using Synetro;

[ConfigProvider("SpecialContinue")]
public class SpecialContinueConfig
{
	public SpecialContinueConfig()
	{
	}

	[JsonSerializable("NeedToFailXTimes", null)]
	public int NeedToFailXTimes { get; set; }

	/// <summary>
	/// A percentage. ShouldShowBasedOnProbability clamps out-of-range values, and IsAvailable
	/// disables the offer when it is 0 or less.
	/// </summary>
	[JsonSerializable("Probability", null)]
	public int Probability { get; set; }
}

namespace Code.System.SpecialContinue
{
	using static GameFlow;
	using LegacyResources.StaticConfig;
	using Synetro;
	using VelviNia.PlayerRewardOffers.Model;
	using VelviNia.Foundation;
	using VelviNia.PuzzleGame.MainLevels;
	using VelviNia.PuzzleGame.SpecialContinue.PublicScripts.API;
	using UnityEngine;

	public class SpecialContinueManager
	{
		private ConfigurationManager configurationManager;
		private readonly LevelDatabaseCollection levelDatabaseCollection;
		private readonly MainProgressionManager mainProgressionManager;

		public SpecialContinueManager(ConfigurationManager configurationManager, 
			LevelDatabaseCollection levelDatabaseCollection,  MainProgressionManager mainProgressionManager)
		{
			this.configurationManager = configurationManager;
			this.levelDatabaseCollection = levelDatabaseCollection;
			this.mainProgressionManager = mainProgressionManager;
		}
		
		private int NeedToFailTimes
		{
			get
			{
				var config = configurationManager.GetConfig<SpecialContinueConfig>();
				return config.NeedToFailXTimes;
			}
		}

		private int Probability
		{
			get
			{
				var config = configurationManager.GetConfig<SpecialContinueConfig>();
				return config.Probability;
			}
		}

		public bool IsAvailable(LevelFlowParameters levelFlowParameters)
		{
			// The config checks come first, so a disabled offer returns before the level session
			// is queried.
			if (Probability <= 0 || !HasFailedEnoughTimes())
			{
				return false;
			}

			if (levelFlowParameters.levelProxy.IsCompleted)
			{
				return false;
			}

			if (!IsPainterBeeUnlocked(levelFlowParameters))
			{
				return false;
			}

			var level = ManagerRepository.Get<LevelSession>().Level;
			if (level.goalType == GoalType.CollectPieces)
			{
				return false;
			}

			// The first time all other checks pass, the offer is shown regardless of Probability.
			// The flag is saved so later calls fall back to the random roll.
			if (!SynetroPlayerPrefs.GetBool("SpecialContinueOfferDidShow", false))
			{
				SynetroPlayerPrefs.SetBool("SpecialContinueOfferDidShow", true);
				return true;
			}

			return ShouldShowBasedOnProbability();
		}

		private bool IsPainterBeeUnlocked(LevelFlowParameters levelFlowParameters)
		{
			var levelIndex = levelFlowParameters.levelIndex;
			
			// For these level types, the player's farthest unlocked main level is used instead of
			// the played index.
			if (levelFlowParameters.levelType == LevelType.Gate ||
			    levelFlowParameters.levelType == LevelType.DailyQuest ||
			    levelFlowParameters.levelType == LevelType.Tournament ||
			    levelFlowParameters.levelType == LevelType.Challenge)
			{
				levelIndex = mainProgressionManager.GetFarthestUnlockedLevelIndex();
			}
			
			var database = levelDatabaseCollection.GetLevelDatabase<MainLevelDatabase>((MapIdentifier)"Main");
			var humanNumber = database.GetHumanNumber(database.GetLevel(levelIndex));
			
			if (humanNumber < Database.ProgressDatabase.GetUnlockLevelForBooster(StartBoosterType.PiecePainter))
			{
				return false;
			}

			return true;
		}

		private bool HasFailedEnoughTimes()
		{
			// Adds one to the recorded fails. With NeedToFailXTimes 3 and 2 recorded fails, 2 + 1
			// >= 3 passes.
			return ManagerRepository.Get<LevelSession>().GetContinuousFailsForThisLevel() + 1 >= NeedToFailTimes;
		}

		private bool ShouldShowBasedOnProbability()
		{
			// Probability 25 becomes 0.25, so the roll passes about a quarter of the time. Values
			// above 100 clamp to 1.
			return Random.value < Mathf.Clamp(Probability * 0.01f, 0f, 1f);
		}
	}
}
