// Stand-in helper for the game server client: builds the game's own record classes (CloudUserSettings, PublicUserSettings, CloudScore) by name, as the client library returned them.
using System;
using System.Collections;

/// <summary>
/// Framework code cannot name the game's classes, so answers the game reads as its own types are
/// built by type name from the loaded assemblies, through the JSON serializer.
/// </summary>
internal static class GameTypes
{
	public static Type Find(string typeName)
	{
		foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type type = assembly.GetType(typeName, false);
			if (type != null)
			{
				return type;
			}
		}
		return null;
	}

	/// <summary>
	/// The game's object of that type filled from the table; null for a null table or an unknown type.
	/// </summary>
	public static object FromHashtable(string typeName, Hashtable table)
	{
		Type type = Find(typeName);
		return (type == null || table == null) ? null : JsonSerializer.HashtableToObject(type, table);
	}
}
