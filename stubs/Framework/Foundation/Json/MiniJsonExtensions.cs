// Replacement for MiniJSON's extension methods (toJson, hashtableFromJson, arrayListFromJson), over MiniJSON.Json.
using System.Collections;

public static class MiniJsonExtensions
{
	public static string toJson(this Hashtable table)
	{
		return MiniJSON.Json.encode(table);
	}

	public static string toJson(this ArrayList list)
	{
		return MiniJSON.Json.encode(list);
	}

	/// <summary>
	/// Null when the text is empty, invalid, or not a JSON object.
	/// </summary>
	public static Hashtable hashtableFromJson(this string json)
	{
		return MiniJSON.Json.decode(json) as Hashtable;
	}

	/// <summary>
	/// Null when the text is empty, invalid, or not a JSON array.
	/// </summary>
	public static ArrayList arrayListFromJson(this string json)
	{
		return MiniJSON.Json.decode(json) as ArrayList;
	}
}
