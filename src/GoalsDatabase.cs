/*
 * Holds parallel lists of per-goal assets, each indexed by the integer value of a GoalType, so
 * every lookup casts the enum to an index and reads the matching entry. Each list must follow enum
 * order and be long enough, or the lookup throws an out-of-range exception.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoalsDatabase : ScriptableObject
{
	public List<string> spriteNamesForGoal;

	public List<string> spriteNamesForGoalHard;

	public List<string> spriteNamesForGoalInGame;

	public GameObject generalGoalPrefab;

	public List<GameObject> goalPrefabs;

	public List<string> textsForGoal;

	public List<GameObject> charactersForGoals;

	public List<GameObject> valvavanForGoals;

	public string GetSpriteNameForGoalType(GoalType goalType, LevelDifficulty difficulty = LevelDifficulty.Normal)
	{
		// Any difficulty other than Hard falls back to the normal sprite list.
		switch (difficulty)
		{
		case LevelDifficulty.Normal:
			return spriteNamesForGoal[(int)goalType];
		case LevelDifficulty.Hard:
			return spriteNamesForGoalHard[(int)goalType];
		default:
			return spriteNamesForGoal[(int)goalType];
		}
	}

	public string GetInGameSpriteNameForGoalType(GoalType goalType)
	{
		return spriteNamesForGoalInGame[(int)goalType];
	}

	public GameObject GetGoalPrefabForGoalType(GoalType goalType)
	{
		return goalPrefabs[(int)goalType];
	}

	public string GetTextForGoalType(GoalType goalType)
	{
		// The list holds keys that L.Get resolves, not the finished text.
		return L.Get(textsForGoal[(int)goalType]);
	}

	public GameObject GetCharacterForGoalType(GoalType goalType)
	{
		return charactersForGoals[(int)goalType];
	}

	public GameObject GetValvavanForGoalType(GoalType goalType)
	{
		return valvavanForGoals[(int)goalType];
	}
}
