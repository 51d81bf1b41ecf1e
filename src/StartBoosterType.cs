/// <summary>
/// Boosters the player owns and uses before or during a level. Saved counts are keyed by the
/// name, so names must not change.
/// </summary>
public enum StartBoosterType
{
	None = 0,
	PowerPieces = 1,
	PiecePainter = 2,
	ColorDestroyer = 3,
	RadiusDestroyer = 4,
	ExtraMoves = 5,
	Continue = 6,
	ResetBombs = 7,
	RotatorBee = 8
}
