/// <summary>
/// Kind of piece on a board cell. Level files store a piece id built from this value and the
/// colour (see PiecesDatabase.GetPieceId), so existing values must not be renumbered.
/// </summary>
public enum PieceType
{
	None = 0,
	Normal = 1,
	PowerPiece = 2,
	TimeBomb = 3,
	Obstacle = 4,
	ColorDestroyer = 5,
	BombRadiusDestroyer = 6,
	Muffin = 7,
	Coffee = 8,
	JumperMonster = 9,
	JumperMonsterObstacle = 10,
	StompMonster = 11,
	StompMonsterObstacle = 12,
	DropPiece = 13,
	FrozenPiece = 14,
	Present = 15,
	Fridge = 16,
	Unknown = 17
}
