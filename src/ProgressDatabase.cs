/*
 * Maps boosters to the level numbers that unlock them, using a list indexed by the booster's enum
 * value, so the list must be at least as long as the highest value asked for.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProgressDatabase : ScriptableObject
{
	public List<int> boosterUnlocksAtLevel;

	public int GetUnlockLevelForBooster(StartBoosterType booster)
	{
		return boosterUnlocksAtLevel[(int)booster];
	}

	public StartBoosterType GetBoosterUnlockingAt(int levelNum)
	{
		// The search starts at index 1, and the first booster whose level matches is returned;
		// None comes back when no booster matches.
		for (int i = 1; i < boosterUnlocksAtLevel.Count; i++)
		{
			if (boosterUnlocksAtLevel[i] == levelNum)
			{
				return (StartBoosterType)i;
			}
		}
		return StartBoosterType.None;
	}

	public List<int> GetAllUnlockLevelsForBoosters()
	{
		List<int> unlockLevels = new List<int>();
		// Unlock levels are returned in this fixed order rather than in enum order.
		unlockLevels.Add(GetUnlockLevelForBooster(StartBoosterType.ColorDestroyer));
		unlockLevels.Add(GetUnlockLevelForBooster(StartBoosterType.ExtraMoves));
		unlockLevels.Add(GetUnlockLevelForBooster(StartBoosterType.PiecePainter));
		unlockLevels.Add(GetUnlockLevelForBooster(StartBoosterType.PowerPieces));
		unlockLevels.Add(GetUnlockLevelForBooster(StartBoosterType.RadiusDestroyer));
		return unlockLevels;
	}
}
