// Replacement for the maker's level library (MainLevels): the player's progress on the main map (results per level, farthest level).
using System;
using System.Collections.Generic;
using VelviNia.Foundation;

namespace VelviNia.PuzzleGame.MainLevels
{
	/// <summary>
	/// Keeps each level's best stars and points (for every level database) in a PersistableState
	/// and answers the farthest unlocked and completed level of the "Main" database. The game
	/// hands in where the state lives and how it is saved (its user settings); without them the
	/// state stays in memory.
	/// </summary>
	public class MainProgressionManager
	{
		public const string MainMap = "Main";

		static MainProgressionManager instance;

		readonly LevelDatabaseCollection levelDatabaseCollection;

		readonly Func<PersistableState> getState;

		readonly Action save;

		PersistableState localState;

		/// <param name="getState">Where the state lives (e.g. the user settings' LevelDatabaseState).</param>
		/// <param name="save">Saves it (e.g. the user settings manager's save).</param>
		public MainProgressionManager(LevelDatabaseCollection levelDatabaseCollection, Func<PersistableState> getState = null, Action save = null)
		{
			this.levelDatabaseCollection = levelDatabaseCollection;
			this.getState = getState;
			this.save = save;
			instance = this;
		}

		/// <summary>
		/// The one registered in the ManagerRepository, else the last one created; without either,
		/// a new one over the registered (or a new) level database collection, its state in memory.
		/// </summary>
		public static MainProgressionManager Instance
		{
			get
			{
				MainProgressionManager registered = ManagerRepository.Get<MainProgressionManager>();
				if (registered != null)
				{
					return registered;
				}
				if (instance == null)
				{
					LevelDatabaseCollection collection = ManagerRepository.Get<LevelDatabaseCollection>();
					instance = new MainProgressionManager(collection ?? new LevelDatabaseCollection());
				}
				return instance;
			}
			set
			{
				instance = value;
			}
		}

		public event Action Saved;

		public PersistableState State
		{
			get
			{
				PersistableState state = getState != null ? getState() : null;
				if (state != null)
				{
					return state;
				}
				if (localState == null)
				{
					localState = new PersistableState();
				}
				return localState;
			}
		}

		public MainLevelDatabase GetDatabase()
		{
			return levelDatabaseCollection.GetLevelDatabase<MainLevelDatabase>(MainMap);
		}

		/// <summary>
		/// The last index of the main database the player may reach: all shipped levels, or as
		/// many as the configuration's LevelReleaseConfig releases.
		/// </summary>
		public int MaxAvailableLevel
		{
			get
			{
				int count = GetDatabase().NumberOfAvailableLevels;
				Synetro.ConfigurationManagerBase configuration = Synetro.ConfigurationManagerBase.Current;
				LevelReleaseConfig release = configuration != null ? configuration.GetConfig<LevelReleaseConfig>() : null;
				if (release != null && release.ReleasedLevels > 0)
				{
					count = Math.Min(count, release.ReleasedLevels);
				}
				return Math.Max(0, count - 1);
			}
		}

		/// <summary>
		/// The first level (or gate) not completed yet; the last one once all are completed.
		/// </summary>
		public int GetFarthestUnlockedLevelIndex()
		{
			MainLevelDatabase database = GetDatabase();
			int count = MaxAvailableLevel + 1;
			for (int i = 0; i < count; i++)
			{
				if (!new LevelProxy(database, i).IsCompleted)
				{
					return i;
				}
			}
			return MaxAvailableLevel;
		}

		public bool AllLevelsCompleted
		{
			get
			{
				MainLevelDatabase database = GetDatabase();
				return database.NumberOfAvailableLevels > 0 && new LevelProxy(database, MaxAvailableLevel).IsCompleted;
			}
		}

		public LevelProxy GetFarthestUnlockedLevelProxy()
		{
			return new LevelProxy(GetDatabase(), GetFarthestUnlockedLevelIndex());
		}

		public int GetFarthestUnlockedLevelHumanNumber()
		{
			return GetFarthestUnlockedLevelProxy().HumanNumber;
		}

		/// <summary>
		/// The level before the farthest unlocked one (the last, once all are completed); invalid
		/// when nothing is completed.
		/// </summary>
		public LevelProxy GetFarthestCompletedLevelProxy()
		{
			int index = AllLevelsCompleted ? MaxAvailableLevel : GetFarthestUnlockedLevelIndex() - 1;
			return index >= 0 ? new LevelProxy(GetDatabase(), index) : LevelProxy.Invalid;
		}

		/// <summary>
		/// 0 when nothing is completed.
		/// </summary>
		public int GetFarthestCompletedLevelHumanNumber()
		{
			LevelProxy proxy = GetFarthestCompletedLevelProxy();
			return proxy.IsValid ? proxy.HumanNumber : 0;
		}

		public int GetTotalEarnedStars()
		{
			MainLevelDatabase database = GetDatabase();
			int stars = 0;
			for (int i = 0; i < database.NumberOfAvailableLevels; i++)
			{
				stars += new LevelProxy(database, i).Stars;
			}
			return stars;
		}

		public ILevelAccomplishment GetAccomplishment(string key, bool createIfNotExisting)
		{
			PersistableState state = State;
			LevelAccomplishment found = state.Find(key);
			if (found == null && createIfNotExisting)
			{
				found = new LevelAccomplishment { Key = key };
				state.Levels.Add(found);
			}
			return found;
		}

		public void RemoveAccomplishment(string key)
		{
			State.Levels.RemoveAll(l => l.Key == key);
		}

		public void Save()
		{
			if (save != null)
			{
				save();
			}
			if (Saved != null)
			{
				Saved();
			}
		}

		/// <summary>
		/// The saved results: one entry per level that has any.
		/// </summary>
		public class PersistableState
		{
			public PersistableState()
			{
				Levels = new List<LevelAccomplishment>();
			}

			[JsonSerializable("lv", typeof(LevelAccomplishment))]
			public List<LevelAccomplishment> Levels { get; set; }

			public LevelAccomplishment Find(string key)
			{
				if (Levels == null)
				{
					Levels = new List<LevelAccomplishment>();
				}
				return Levels.Find(l => l.Key == key);
			}

			/// <summary>
			/// Same results for the same levels (in any order).
			/// </summary>
			public bool DataEqual(PersistableState other)
			{
				if (other == null)
				{
					return false;
				}
				List<LevelAccomplishment> mine = Levels ?? new List<LevelAccomplishment>();
				List<LevelAccomplishment> theirs = other.Levels ?? new List<LevelAccomplishment>();
				if (mine.Count != theirs.Count)
				{
					return false;
				}
				foreach (LevelAccomplishment level in mine)
				{
					LevelAccomplishment match = other.Find(level.Key);
					if (match == null || match.Stars != level.Stars || match.Points != level.Points)
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Takes the other copy's results in: per level the better stars and the better points.
			/// The older copy is not needed for that.
			/// </summary>
			public void MergeFromOther(PersistableState other, PersistableState oldOther)
			{
				if (other == null || other.Levels == null)
				{
					return;
				}
				foreach (LevelAccomplishment theirs in other.Levels)
				{
					LevelAccomplishment mine = Find(theirs.Key);
					if (mine == null)
					{
						Levels.Add(new LevelAccomplishment { Key = theirs.Key, Stars = theirs.Stars, Points = theirs.Points });
					}
					else
					{
						mine.Stars = Math.Max(mine.Stars, theirs.Stars);
						mine.Points = Math.Max(mine.Points, theirs.Points);
					}
				}
			}
		}
	}
}
