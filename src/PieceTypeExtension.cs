/// <summary>
/// Helpers on PieceType; the colour rule is the one PiecesDatabase.PieceHasColor gives.
/// </summary>
public static class PieceTypeExtension
{
	public static bool HasColor(this PieceType type)
	{
		return PiecesDatabase.PieceHasColor(type);
	}
}
