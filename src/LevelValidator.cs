using System.Collections.Generic;

/// <summary>
/// Checks a level's data for mistakes that would break play; Validate lists them.
/// </summary>
public class LevelValidator
{
	private readonly Level level;

	public LevelValidator(Level level)
	{
		this.level = level;
	}

	public List<string> Validate()
	{
		var errors = new List<string>();
		int numCells = Level.NUM_CELLS_X * Level.NUM_CELLS_Y;
		if (level.cells == null || level.cells.Count < numCells)
		{
			errors.Add(string.Format("The level has {0} cells, {1} are needed.", level.cells == null ? 0 : level.cells.Count, numCells));
		}
		if (level.enabledColours == null || level.enabledColours.Count < 2)
		{
			errors.Add("At least two colours must be enabled.");
		}
		if (level.limitType == LimitType.Moves && level.limit <= 0)
		{
			errors.Add("The move limit must be above zero.");
		}
		if (level.starThresholds == null || level.starThresholds.Length != 3)
		{
			errors.Add("Three star thresholds are needed.");
		}
		else if (level.starThresholds[0] > level.starThresholds[1] || level.starThresholds[1] > level.starThresholds[2])
		{
			errors.Add("Star thresholds must rise.");
		}
		if (level.goalType != GoalType.CollectPieces && level.goalType != GoalType.MaximizeScore && level.goalAmount <= 0)
		{
			errors.Add("The goal amount must be above zero.");
		}
		if (level.tutorialSteps != null)
		{
			foreach (TutorialStep step in level.tutorialSteps)
			{
				foreach (int cellIndex in step.activeCells)
				{
					if (cellIndex < 0 || cellIndex >= numCells)
					{
						errors.Add(string.Format("Tutorial cell {0} is outside the board.", cellIndex));
					}
				}
			}
		}
		return errors;
	}

	public bool IsValid
	{
		get { return Validate().Count == 0; }
	}
}
