/// <summary>
/// What the hits calculated for a cell this resolve add up to; the board resolves every cell that
/// NeedResolving. A cell keeps the earliest timing and the strongest cause it was hit with before
/// its piece was set off (cascaded), so a power piece's own line never counts as a hit on it.
/// </summary>
public class HitState
{
	public HitCause cause;
	public int timing;
	public int points;
	public bool hasBeenHit;
	public bool shouldBeCleared;
	public bool removeTrap;
	public bool removeHoney;
	public bool cascaded;

	public bool NeedResolving
	{
		get { return hasBeenHit || removeTrap || removeHoney; }
	}

	public void Reset()
	{
		cause = HitCause.None;
		timing = 0;
		points = 0;
		hasBeenHit = false;
		shouldBeCleared = false;
		removeTrap = false;
		removeHoney = false;
		cascaded = false;
	}
}
