/// <summary>
/// Why a cell is hit: next to a chain cell, part of the dragged chain, or fired at by a special
/// piece. A cell hit more than once keeps the strongest cause, the later one in this order.
/// </summary>
public enum HitCause
{
	None = 0,
	SplashDamage = 1,
	DragChain = 2,
	Cascade = 3
}
