/// <summary>
/// Free helper given at level start after a watched video: five extra moves or one power piece.
/// </summary>
public enum FreeBoostType
{
	ExtraMoves = 0,
	PowerPiece = 1
}
