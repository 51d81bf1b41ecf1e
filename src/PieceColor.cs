/// <summary>
/// Piece colours. The values index the per-colour lists of pieces and the level's colour lists
/// (enabledColours, amountPerColor); Unknown lies past every such list.
/// </summary>
public enum PieceColor
{
	Red = 0,
	Blue = 1,
	Yellow = 2,
	Green = 3,
	Pink = 4,
	Unknown = 5
}
