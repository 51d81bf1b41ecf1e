// Replacement for the maker's level library (MainLevels): metadata of a playable level.
public class NormalLevelMetaData : LevelMetaData
{
	/// <summary>
	/// The level's goal type, as the game's level class holds it (the game's GoalType enum).
	/// Typed dynamic because the library cannot name the game's enum; callers pass it on as a
	/// GoalType.
	/// </summary>
	public dynamic goalType;

	public int numTutorialSteps;

	public int[] starThresholds = new int[0];
}
