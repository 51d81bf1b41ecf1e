// Replacement for the maker's re-engagement reward library (VelviNia.PuzzleGame.ReengagementRewards): a player back after a long absence gets help (extra moves) on the next levels.
using System;

namespace VelviNia.PuzzleGame.ReengagementRewards
{
	/// <summary>
	/// What the game gives the library: where its state and configuration live, and saving.
	/// </summary>
	public interface IReengagementDataProvider
	{
		PersistableState PersistableState { get; }

		Config Config { get; }

		void Save();

		/// <summary>
		/// Raised with the level index each time the player completes a level.
		/// </summary>
		event Action<int> OnLevelComplete;
	}

	/// <summary>
	/// On creation it compares the last time the player was seen with now: after at least
	/// Config.DaysAbsentRequired days the reward becomes active for the next Config.LevelsActive
	/// levels from the farthest unlocked one. Completing a level past that window ends it.
	/// </summary>
	public class ReengagementRewardManager
	{
		readonly IReengagementDataProvider provider;

		public ReengagementRewardManager(IReengagementDataProvider provider)
		{
			this.provider = provider;
			provider.OnLevelComplete += LevelCompleted;
			CheckReturn(DateTime.UtcNow);
		}

		PersistableState State
		{
			get { return provider.PersistableState ?? new PersistableState(); }
		}

		Config Config
		{
			get { return provider.Config ?? new Config(); }
		}

		public bool IsActiveOnLevel(int levelIndex)
		{
			PersistableState state = State;
			return Config.Enabled && state.ActiveFromLevel >= 0 && levelIndex >= state.ActiveFromLevel && levelIndex < state.ActiveFromLevel + Config.LevelsActive;
		}

		void CheckReturn(DateTime now)
		{
			PersistableState state = provider.PersistableState;
			if (state == null)
			{
				return;
			}
			long nowSeconds = (long)(now - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			if (Config.Enabled && state.LastSeen > 0 && nowSeconds - state.LastSeen >= (long)Config.DaysAbsentRequired * 86400)
			{
				state.ActiveFromLevel = VelviNia.PuzzleGame.MainLevels.MainProgressionManager.Instance.GetFarthestUnlockedLevelIndex();
			}
			state.LastSeen = nowSeconds;
			provider.Save();
		}

		void LevelCompleted(int levelIndex)
		{
			PersistableState state = provider.PersistableState;
			if (state == null || state.ActiveFromLevel < 0)
			{
				return;
			}
			if (levelIndex + 1 >= state.ActiveFromLevel + Config.LevelsActive)
			{
				state.ActiveFromLevel = -1;
				provider.Save();
			}
		}
	}

	public class PersistableState
	{
		public PersistableState()
		{
			ActiveFromLevel = -1;
		}

		/// <summary>
		/// Seconds since 1970 (UTC) when the game last started.
		/// </summary>
		[JsonSerializable("ls")]
		public long LastSeen { get; set; }

		/// <summary>
		/// The first level index the reward helps on; -1 when not active.
		/// </summary>
		[JsonSerializable("af")]
		public int ActiveFromLevel { get; set; }

		public bool DataEquals(PersistableState other)
		{
			return other != null && LastSeen == other.LastSeen && ActiveFromLevel == other.ActiveFromLevel;
		}

		public void MergeFromOther(PersistableState other, PersistableState oldOther)
		{
			if (other == null)
			{
				return;
			}
			if (other.LastSeen > LastSeen)
			{
				LastSeen = other.LastSeen;
				ActiveFromLevel = other.ActiveFromLevel;
			}
		}
	}

	/// <summary>
	/// The configuration's "ReengagementRewardsConfig" section.
	/// </summary>
	public class Config
	{
		public Config()
		{
			DaysAbsentRequired = 7;
			LevelsActive = 3;
		}

		[JsonSerializable("Enabled")]
		public bool Enabled { get; set; }

		[JsonSerializable("DaysAbsentRequired")]
		public int DaysAbsentRequired { get; set; }

		[JsonSerializable("LevelsActive")]
		public int LevelsActive { get; set; }
	}
}
