// Replacement for the maker's map streaming library (VelviNia.MapStreaming): what a map is built from.
using System;

[Serializable]
public class MapSettings
{
	/// <summary>
	/// The levels the map shows, one dot each.
	/// </summary>
	public LevelDatabase levelDatabase;

	/// <summary>
	/// Builds the dots; without one, each level gets a plain MapDot.
	/// </summary>
	public MapBuilderBase mapBuilder;

	/// <summary>
	/// Distance between two dots on the map, upwards.
	/// </summary>
	public float dotSpacing = 120f;
}
