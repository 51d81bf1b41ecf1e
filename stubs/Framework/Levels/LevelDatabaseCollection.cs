// Replacement for the maker's level library (MainLevels): the level databases by map name, read on first use from Resources/Levels.
using System;
using System.Collections.Generic;

/// <summary>
/// Hands out one database per map name. A database not registered is created on first request
/// with the class its file's "type" names (or the requested class) and reads "Levels/&lt;name&gt;".
/// </summary>
public class LevelDatabaseCollection
{
	readonly Dictionary<string, LevelDatabase> databases = new Dictionary<string, LevelDatabase>();

	public void Register(MapIdentifier identifier, LevelDatabase database)
	{
		database.Identifier = identifier;
		databases[identifier.ToString()] = database;
	}

	public T GetLevelDatabase<T>(MapIdentifier identifier) where T : LevelDatabase
	{
		LevelDatabase database;
		if (!databases.TryGetValue(identifier.ToString(), out database))
		{
			Type type = LevelDatabase.ReadDatabaseType(identifier, typeof(T));
			database = (LevelDatabase)Activator.CreateInstance(type);
			Register(identifier, database);
		}
		T result = database as T;
		if (result == null)
		{
			throw new InvalidOperationException("Level database " + identifier + " is a " + database.GetType().Name + ", not a " + typeof(T).Name);
		}
		return result;
	}

	/// <summary>
	/// Makes the map's database ready ahead of use: created with its file's class and read now.
	/// </summary>
	public void RegisterLevelDatabaseListener(MapIdentifier identifier)
	{
		LevelDatabase database = GetLevelDatabase<LevelDatabase>(identifier);
		database.Load();
	}
}
