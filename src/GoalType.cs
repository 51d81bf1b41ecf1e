/// <summary>
/// What a level asks for. GoalsDatabase lists are indexed by these values, so they keep their
/// order.
/// </summary>
public enum GoalType
{
	Points = 0,
	RemoveWaffles = 1,
	RemoveJumperMonsters = 2,
	CollectDropPieces = 3,
	FreePieces = 4,
	CollectPieces = 5,
	ConnectPowerPieces = 6,
	HitPowerPieceByOtherPowerPiece = 7,
	MaximizeScore = 8,
	Gate = 9
}
