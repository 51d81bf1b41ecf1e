// Replacement for the maker's level library (MainLevels): base of the game's playable level asset (src/Level.cs).
using System.Collections;
using System.Reflection;

/// <summary>
/// A playable level. Its metadata (goal type, tutorial step count, star thresholds) is read from
/// the fields the game's level class declares: goalType, tutorialSteps and starThresholds.
/// </summary>
public class LevelAssetBase : LevelCollectionEntry
{
	public override LevelMetaData CreateMetaData(LevelCollectionEntry owner, int indexInOwner)
	{
		NormalLevelMetaData meta = new NormalLevelMetaData();
		meta.goalType = ReadField("goalType");
		ICollection steps = ReadField("tutorialSteps") as ICollection;
		meta.numTutorialSteps = steps != null ? steps.Count : 0;
		meta.starThresholds = ReadField("starThresholds") as int[] ?? new int[0];
		return meta;
	}

	object ReadField(string name)
	{
		FieldInfo field = GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		return field != null ? field.GetValue(this) : null;
	}
}
