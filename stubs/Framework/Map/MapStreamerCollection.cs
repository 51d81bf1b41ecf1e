// Replacement for the maker's map streaming library (VelviNia.MapStreaming): the maps' settings by map name.
using System.Collections.Generic;

/// <summary>
/// The game registers the settings (builder, spacing) of a map under its name; a map nobody
/// registered gets default settings over its level database.
/// </summary>
public class MapStreamerCollection
{
	readonly Dictionary<string, MapSettings> settings = new Dictionary<string, MapSettings>();

	public void Register(MapIdentifier identifier, MapSettings mapSettings)
	{
		settings[identifier.ToString()] = mapSettings;
	}

	public MapSettings GetSettings(MapIdentifier identifier, LevelDatabase levelDatabase)
	{
		MapSettings found;
		if (!settings.TryGetValue(identifier.ToString(), out found))
		{
			found = new MapSettings();
			settings[identifier.ToString()] = found;
		}
		if (found.levelDatabase == null)
		{
			found.levelDatabase = levelDatabase;
		}
		return found;
	}
}
