// Replacement for the maker's level library (MainLevels): a handle to one level of a level database (by index, or by a path into groups).
using System;
using System.Collections.Generic;

/// <summary>
/// Points at an entry of a level database: Path[0] is the index in the database and each further
/// number an index inside the group before it. The default value is the invalid proxy.
/// </summary>
public struct LevelProxy
{
	public static readonly LevelProxy Invalid = new LevelProxy();

	readonly LevelDatabase database;

	readonly int[] path;

	public LevelProxy(LevelDatabase database, int index) : this(database, new[] { index })
	{
	}

	public LevelProxy(LevelDatabase database, int[] path)
	{
		this.database = database;
		this.path = path ?? new int[0];
	}

	public int[] Path
	{
		get { return path ?? new int[0]; }
	}

	public LevelDatabase RootDatabase
	{
		get { return database; }
	}

	/// <summary>
	/// Valid when it has a database and every index of its path names an entry.
	/// </summary>
	public bool IsValid
	{
		get { return database != null && Path.Length > 0 && LevelAsset != null; }
	}

	/// <summary>
	/// The index inside the collection holding the entry (the database or the group); -1 when
	/// invalid.
	/// </summary>
	public int Index
	{
		get { return Path.Length > 0 ? Path[Path.Length - 1] : -1; }
	}

	public ILevelCollection LevelCollection
	{
		get
		{
			if (database == null || Path.Length == 0)
			{
				return null;
			}
			return Path.Length == 1 ? (ILevelCollection)database : CreateParentProxy().LevelAsset as ILevelCollection;
		}
	}

	public LevelCollectionEntry LevelAsset
	{
		get
		{
			if (database == null || Path.Length == 0)
			{
				return null;
			}
			ILevelCollection collection = database;
			LevelCollectionEntry entry = null;
			foreach (int i in Path)
			{
				if (collection == null)
				{
					return null;
				}
				entry = collection.GetEntry(i);
				collection = entry as ILevelCollection;
			}
			return entry;
		}
	}

	public string LevelAssetName
	{
		get
		{
			LevelCollectionEntry asset = LevelAsset;
			return asset != null ? asset.AssetName : string.Empty;
		}
	}

	public LevelMetaData LevelMetaData
	{
		get { return database != null && Path.Length > 0 ? database.GetMetaData(this) : null; }
	}

	public LevelDifficulty LevelDifficulty
	{
		get
		{
			LevelMetaData meta = LevelMetaData;
			return meta != null ? meta.difficulty : LevelDifficulty.Normal;
		}
	}

	public int[] StarThresholds
	{
		get
		{
			NormalLevelMetaData meta = LevelMetaData as NormalLevelMetaData;
			return meta != null ? meta.starThresholds : new int[0];
		}
	}

	public int HumanNumber
	{
		get { return database != null ? database.GetHumanNumber(this) : 0; }
	}

	public string DisplayName
	{
		get { return HumanNumber.ToString(); }
	}

	public int Stars
	{
		get
		{
			ILevelAccomplishment data = database != null ? database.GetLevelData(false, this) : null;
			return data != null ? data.Stars : 0;
		}
	}

	public int Points
	{
		get
		{
			ILevelAccomplishment data = database != null ? database.GetLevelData(false, this) : null;
			return data != null ? data.Points : 0;
		}
	}

	/// <summary>
	/// A level counts as completed once a result with points or stars is saved for it; a gate
	/// once opened or all its quest levels are completed.
	/// </summary>
	public bool IsCompleted
	{
		get { return database != null && database.IsCompleted(this); }
	}

	/// <summary>
	/// Keeps the better of the saved and the new stars and points, and saves the database.
	/// </summary>
	public void SaveResult(int stars, int points)
	{
		if (database == null)
		{
			return;
		}
		ILevelAccomplishment data = database.GetLevelData(true, this);
		if (data == null)
		{
			return;
		}
		data.Stars = Math.Max(data.Stars, stars);
		data.Points = Math.Max(data.Points, points);
		database.Save();
	}

	public LevelProxy NextLevel
	{
		get { return Sibling(Index + 1); }
	}

	public LevelProxy PreviousLevel
	{
		get { return Sibling(Index - 1); }
	}

	/// <summary>
	/// The entry at that index of the same collection. Past the last one it is not valid but keeps
	/// its database and path, as callers read the database of the level after the last.
	/// </summary>
	LevelProxy Sibling(int index)
	{
		if (database == null || Path.Length == 0 || index < 0)
		{
			return Invalid;
		}
		int[] siblingPath = (int[])Path.Clone();
		siblingPath[siblingPath.Length - 1] = index;
		return new LevelProxy(database, siblingPath);
	}

	public LevelProxy CreateChildProxy(int index)
	{
		if (database == null)
		{
			return Invalid;
		}
		int[] childPath = new int[Path.Length + 1];
		Array.Copy(Path, childPath, Path.Length);
		childPath[Path.Length] = index;
		return new LevelProxy(database, childPath);
	}

	public LevelProxy CreateParentProxy()
	{
		if (database == null || Path.Length < 2)
		{
			return Invalid;
		}
		int[] parentPath = new int[Path.Length - 1];
		Array.Copy(Path, parentPath, parentPath.Length);
		return new LevelProxy(database, parentPath);
	}

	public bool IsGate()
	{
		return LevelMetaData is GateMetaData;
	}

	public bool IsLevel()
	{
		return LevelAsset is LevelAssetBase;
	}

	/// <summary>
	/// A level of the main map itself (not a gate's quest level, nor a level of another map).
	/// </summary>
	public bool IsNormalLevel()
	{
		return database != null && database.GetType() == typeof(MainLevelDatabase) && Path.Length == 1 && IsLevel();
	}

	/// <summary>
	/// "main-12", "daily-3", "main-gate2-1" ...: the database's descriptor and the human number.
	/// levelType is the game's level type (GameFlow.LevelType).
	/// </summary>
	public string GetAnalyticsDescriptor(object levelType)
	{
		if (database == null)
		{
			return string.Empty;
		}
		LevelProxy parent = CreateParentProxy();
		if (parent.database != null && parent.IsGate())
		{
			return database.GetAnalyticsDescriptor() + "-gate" + ((GateMetaData)parent.LevelMetaData).gateIndex + "-" + HumanNumber;
		}
		return database.GetAnalyticsDescriptor() + "-" + HumanNumber;
	}

	public List<string> GetDatabaseContexts()
	{
		List<string> contexts = new List<string>();
		if (database != null)
		{
			contexts.Add(database.GetAnalyticsDescriptor());
		}
		return contexts;
	}

	public List<string> GetMainLevelDatabaseContexts()
	{
		List<string> contexts = new List<string>();
		if (database is MainLevelDatabase)
		{
			contexts.Add(database.GetAnalyticsDescriptor());
		}
		return contexts;
	}

	public static bool operator ==(LevelProxy a, LevelProxy b)
	{
		if (!a.IsValid || !b.IsValid)
		{
			return a.IsValid == b.IsValid;
		}
		if (!ReferenceEquals(a.database, b.database) || a.Path.Length != b.Path.Length)
		{
			return false;
		}
		for (int i = 0; i < a.Path.Length; i++)
		{
			if (a.Path[i] != b.Path[i])
			{
				return false;
			}
		}
		return true;
	}

	public static bool operator !=(LevelProxy a, LevelProxy b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return obj is LevelProxy && (LevelProxy)obj == this;
	}

	public override int GetHashCode()
	{
		int hash = database != null ? database.GetHashCode() : 0;
		foreach (int i in Path)
		{
			hash = hash * 31 + i;
		}
		return hash;
	}

	/// <summary>
	/// The human number, as a player reads it.
	/// </summary>
	public override string ToString()
	{
		return IsValid ? DisplayName : "invalid";
	}
}
