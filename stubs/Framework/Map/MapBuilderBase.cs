// Replacement for the maker's map streaming library (VelviNia.MapStreaming): fills each dot spot of a map with its dot.
using System.Reflection;
using UnityEngine;

/// <summary>
/// For each index the streamer asks ConfigureMapInstantiatorForDot to set up the dot (false: no
/// dot there, the map ends). A game builder overrides the form with or without the level
/// database; by default each level the database's GetLevel gives gets a MapDot.
/// </summary>
public class MapBuilderBase : MonoBehaviour
{
	protected virtual bool ConfigureMapInstantiatorForDot(MapInstantiator mapInstantiator, int dotIndex, MapSettings settings, LevelDatabase levelDatabase)
	{
		return ConfigureMapInstantiatorForDot(mapInstantiator, dotIndex, settings);
	}

	protected virtual bool ConfigureMapInstantiatorForDot(MapInstantiator mapInstantiator, int dotIndex, MapSettings settings)
	{
		if (settings.levelDatabase == null || !settings.levelDatabase.GetLevel(dotIndex).IsValid)
		{
			return false;
		}
		mapInstantiator.Prefab = null;
		mapInstantiator.CreateInstance();
		mapInstantiator.GetInstance<MapDot>().LevelId = dotIndex;
		return true;
	}

	public bool BuildDot(MapInstantiator mapInstantiator, int dotIndex, MapSettings settings)
	{
		FillLevelDatabaseFields(settings.levelDatabase);
		return ConfigureMapInstantiatorForDot(mapInstantiator, dotIndex, settings, settings.levelDatabase);
	}

	/// <summary>
	/// A builder's level database field left empty (the scene would reference the asset) gets the
	/// map's database.
	/// </summary>
	void FillLevelDatabaseFields(LevelDatabase levelDatabase)
	{
		if (levelDatabase == null)
		{
			return;
		}
		foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
		{
			if (typeof(LevelDatabase).IsAssignableFrom(field.FieldType) && field.FieldType.IsInstanceOfType(levelDatabase))
			{
				LevelDatabase current = field.GetValue(this) as LevelDatabase;
				if (current == null || current.NumberOfAvailableLevels == 0)
				{
					field.SetValue(this, levelDatabase);
				}
			}
		}
	}
}
