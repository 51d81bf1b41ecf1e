// Replacement for the maker's level library (MainLevels): a level database read from Resources/Levels/<identifier>.json.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using VelviNia.PuzzleGame.MainLevels;

/// <summary>
/// A list of level entries read from the text asset "Levels/&lt;Identifier&gt;" (a .json file in
/// src/Resources/Levels). The file holds
/// { "type": "MainLevelDatabase", "levelType": "Level", "levels": [ ... ] } where each entry is a
/// level file path ("Main/Level01"), an object { "file": "...", "difficulty": "Hard" }, a group
/// { "group": [ entries ] } (a gate or challenge dot with its levels) or { "reward": "name" }.
/// Level files hold the fields of the game's level class. Results are kept in the
/// MainProgressionManager's state under GetPersistedKey.
/// </summary>
public class LevelDatabase : ScriptableObject, ILevelCollection
{
	MapIdentifier identifier;

	List<LevelStub> levelStubs;

	string levelTypeName = "Level";

	/// <summary>
	/// The map name; without one set by the collection it is the class name less "LevelDatabase"
	/// or "Database" (ChallengeLevelDatabase reads "Levels/Challenge").
	/// </summary>
	public MapIdentifier Identifier
	{
		get
		{
			if (identifier.ToString().Length == 0)
			{
				string typeName = GetType().Name;
				foreach (string suffix in new[] { "LevelDatabase", "Database" })
				{
					if (typeName.EndsWith(suffix) && typeName.Length > suffix.Length)
					{
						typeName = typeName.Substring(0, typeName.Length - suffix.Length);
						break;
					}
				}
				identifier = typeName;
			}
			return identifier;
		}
		set
		{
			identifier = value;
			levelStubs = null;
		}
	}

	public List<LevelStub> LevelStubs
	{
		get
		{
			if (levelStubs == null)
			{
				Load();
			}
			return levelStubs;
		}
	}

	public int NumberOfAvailableLevels
	{
		get { return LevelStubs.Count; }
	}

	public string AssetBundleFilename
	{
		get { return "Levels/" + Identifier; }
	}

	public UnityEngine.Object AssetBundle
	{
		get { return null; }
	}

	public LevelCollectionEntry GetEntry(int index)
	{
		return index >= 0 && index < LevelStubs.Count ? LevelStubs[index].asset : null;
	}

	public List<LevelCollectionEntry> EditorGetLevels()
	{
		List<LevelCollectionEntry> result = new List<LevelCollectionEntry>();
		foreach (LevelStub stub in LevelStubs)
		{
			result.Add(stub.asset);
		}
		return result;
	}

	public virtual LevelProxy GetLevel(int levelIndex)
	{
		return new LevelProxy(this, levelIndex);
	}

	public LevelMetaData GetLevelMetaData(int levelIndex)
	{
		return levelIndex >= 0 && levelIndex < LevelStubs.Count ? LevelStubs[levelIndex].metaData : null;
	}

	/// <summary>
	/// The number a player sees: the index plus one, or, for a level inside a group, its place in
	/// the group.
	/// </summary>
	public virtual int GetHumanNumber(LevelProxy levelProxy)
	{
		return levelProxy.IsValid ? levelProxy.Index + 1 : 0;
	}

	/// <summary>
	/// Completed: a result with points or stars is saved, or, for a group (a gate), each of its
	/// levels is completed.
	/// </summary>
	public virtual bool IsCompleted(LevelProxy levelProxy)
	{
		ILevelAccomplishment data = GetLevelData(false, levelProxy);
		if (data != null && (data.Points > 0 || data.Stars > 0))
		{
			return true;
		}
		LevelGroupAsset group = levelProxy.LevelAsset as LevelGroupAsset;
		if (group == null || group.NumberOfAvailableLevels == 0)
		{
			return false;
		}
		for (int i = 0; i < group.NumberOfAvailableLevels; i++)
		{
			if (!levelProxy.CreateChildProxy(i).IsCompleted)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The map dot a level belongs to: its own index when GetLevel gives it back, else the index
	/// of the group holding it (a gate's quest level sits on the gate's dot).
	/// </summary>
	public int GetDotIndex(LevelProxy levelProxy)
	{
		if (!levelProxy.IsValid)
		{
			return -1;
		}
		return GetLevel(levelProxy.Index) == levelProxy ? levelProxy.Index : levelProxy.Path[0];
	}

	public virtual string GetAnalyticsDescriptor()
	{
		return Identifier.ToString().ToLowerInvariant();
	}

	public virtual string GetPersistedKey(LevelProxy levelProxy)
	{
		return Identifier + ":" + string.Join(".", levelProxy.Path);
	}

	public virtual void Save()
	{
		MainProgressionManager.Instance.Save();
	}

	public virtual ILevelAccomplishment GetLevelData(bool createIfNotExisting, LevelProxy levelProxy)
	{
		return MainProgressionManager.Instance.GetAccomplishment(GetPersistedKey(levelProxy), createIfNotExisting);
	}

	public virtual void RemoveLevelData(LevelProxy levelProxy)
	{
		MainProgressionManager.Instance.RemoveAccomplishment(GetPersistedKey(levelProxy));
	}

	/// <summary>
	/// For a gate: the share of its levels completed (0 to 1). Other entries give 0.
	/// </summary>
	public virtual double GetGateProgress(LevelProxy levelProxy)
	{
		LevelGroupAsset group = levelProxy.LevelAsset as LevelGroupAsset;
		if (group == null || group.NumberOfAvailableLevels == 0)
		{
			return 0.0;
		}
		int completed = 0;
		for (int i = 0; i < group.NumberOfAvailableLevels; i++)
		{
			if (levelProxy.CreateChildProxy(i).IsCompleted)
			{
				completed++;
			}
		}
		return (double)completed / group.NumberOfAvailableLevels;
	}

	/// <summary>
	/// Reads the database file. A missing file gives an empty database.
	/// </summary>
	public void Load()
	{
		levelStubs = new List<LevelStub>();
		TextAsset text = Resources.Load<TextAsset>("Levels/" + Identifier);
		if (text == null)
		{
			Debug.LogWarning("LevelDatabase: no level database file Levels/" + Identifier);
			return;
		}
		using (JsonDocument document = LevelJson.Parse(text.text))
		{
			JsonElement root = document.RootElement;
			JsonElement value;
			if (root.TryGetProperty("levelType", out value))
			{
				levelTypeName = value.GetString();
			}
			if (!root.TryGetProperty("levels", out value))
			{
				return;
			}
			int index = 0;
			foreach (JsonElement item in value.EnumerateArray())
			{
				LevelStub stub = new LevelStub();
				if (item.ValueKind == JsonValueKind.Object && item.TryGetProperty("difficulty", out JsonElement difficulty))
				{
					stub.difficulty = (LevelDifficulty)LevelJson.Convert(typeof(LevelDifficulty), difficulty);
				}
				stub.asset = ReadEntry(item, Identifier + "/" + index, out stub.file);
				levelStubs.Add(stub);
				index++;
			}
		}
		AssignMetaData(levelStubs);
	}

	/// <summary>
	/// The type a database file's "type" names (default: the requested type).
	/// </summary>
	public static Type ReadDatabaseType(MapIdentifier identifier, Type defaultType)
	{
		TextAsset text = Resources.Load<TextAsset>("Levels/" + identifier);
		if (text == null)
		{
			return defaultType;
		}
		using (JsonDocument document = LevelJson.Parse(text.text))
		{
			JsonElement value;
			if (document.RootElement.TryGetProperty("type", out value))
			{
				Type type = LevelJson.FindType(value.GetString(), typeof(LevelDatabase));
				if (type != null && defaultType.IsAssignableFrom(type))
				{
					return type;
				}
			}
		}
		return defaultType;
	}

	LevelCollectionEntry ReadEntry(JsonElement item, string inlineName, out string file)
	{
		file = null;
		if (item.ValueKind == JsonValueKind.String)
		{
			file = item.GetString();
			return LoadLevelFile(file);
		}
		JsonElement value;
		if (item.TryGetProperty("file", out value))
		{
			file = value.GetString();
			return LoadLevelFile(file);
		}
		if (item.TryGetProperty("group", out value))
		{
			LevelGroupAsset group = new LevelGroupAsset();
			group.name = inlineName;
			group.AssetName = inlineName;
			int i = 0;
			foreach (JsonElement child in value.EnumerateArray())
			{
				string childFile;
				group.levels.Add(ReadEntry(child, inlineName + "/" + i, out childFile));
				i++;
			}
			return group;
		}
		RewardLevelAsset reward = new RewardLevelAsset();
		reward.name = inlineName;
		reward.AssetName = inlineName;
		if (item.TryGetProperty("reward", out value))
		{
			reward.reward = value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
		}
		return reward;
	}

	LevelCollectionEntry LoadLevelFile(string file)
	{
		Type levelType = LevelJson.FindType(levelTypeName, typeof(LevelAssetBase)) ?? typeof(LevelAssetBase);
		LevelAssetBase level = (LevelAssetBase)Activator.CreateInstance(levelType);
		TextAsset text = Resources.Load<TextAsset>("Levels/" + file);
		if (text == null)
		{
			Debug.LogError("LevelDatabase: missing level file Levels/" + file);
		}
		else
		{
			using (JsonDocument document = LevelJson.Parse(text.text))
			{
				LevelJson.Populate(level, document.RootElement);
			}
		}
		LevelJson.FillSerializedDefaults(level);
		int slash = file.LastIndexOf('/');
		level.name = slash >= 0 ? file.Substring(slash + 1) : file;
		level.AssetName = file;
		return level;
	}

	static void AssignMetaData(List<LevelStub> stubs)
	{
		int groups = 0;
		for (int i = 0; i < stubs.Count; i++)
		{
			LevelStub stub = stubs[i];
			stub.metaData = stub.asset.CreateMetaData(null, i);
			stub.metaData.difficulty = stub.difficulty;
			GateMetaData gate = stub.metaData as GateMetaData;
			if (gate != null)
			{
				gate.gateIndex = groups++;
			}
		}
	}

	/// <summary>
	/// Metadata of the entry a proxy points at (inside groups too).
	/// </summary>
	public LevelMetaData GetMetaData(LevelProxy levelProxy)
	{
		int[] path = levelProxy.Path;
		if (path.Length == 1)
		{
			return GetLevelMetaData(path[0]);
		}
		LevelCollectionEntry entry = levelProxy.LevelAsset;
		if (entry == null)
		{
			return null;
		}
		LevelMetaData meta = entry.CreateMetaData(null, path[path.Length - 1]);
		LevelMetaData parent = GetLevelMetaData(path[0]);
		meta.difficulty = parent != null ? parent.difficulty : LevelDifficulty.Normal;
		return meta;
	}
}
