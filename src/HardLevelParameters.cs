/// <summary>
/// What changes when a level is played at LevelDifficulty.Hard: the move limit, the extra goal
/// amount for points and drop-piece goals, and extra hits on frozen pieces.
/// </summary>
[System.Serializable]
public class HardLevelParameters
{
	public int limit = 20;
	public int goalAmountToAd;
	public int fillAmountToAdd;
}
