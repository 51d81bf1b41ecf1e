// Replacement for the maker's level library (MainLevels): a level's best result as saved in the progress.
using VelviNia.Foundation;

public class LevelAccomplishment : ILevelAccomplishment
{
	/// <summary>
	/// The database's persisted key of the level (see LevelDatabase.GetPersistedKey).
	/// </summary>
	[JsonSerializable("k")]
	public string Key { get; set; }

	[JsonSerializable("s")]
	public int Stars { get; set; }

	[JsonSerializable("p")]
	public int Points { get; set; }
}
