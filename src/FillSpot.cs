using UnityEngine;

/// <summary>
/// Frozen piece (jar): a coloured piece locked for TurnsLeft hits. Each resolve that hits it
/// counts once; at zero it is freed and cleared, which counts for the FreePieces goal.
/// </summary>
public class FillSpot : Piece
{
	[SerializeField] private UILabel counterLabel;

	private int turnsLeft = 1;
	private bool wasHit;

	public int TurnsLeft
	{
		get { return turnsLeft; }
		set
		{
			turnsLeft = Mathf.Max(0, value);
			if (counterLabel != null)
			{
				counterLabel.text = turnsLeft.ToString();
			}
		}
	}

	public override void UpdateFromCellInfo(Level.CellInfo cellInfo)
	{
		base.UpdateFromCellInfo(cellInfo);
		TurnsLeft = Mathf.Max(1, cellInfo.fillAmount - cellInfo.startFill);
	}

	/// <summary>
	/// Hard levels lock the piece for more hits.
	/// </summary>
	public void UpdateWithHardLevelInfo(HardLevelParameters hardLevelParameters)
	{
		if (hardLevelParameters != null)
		{
			TurnsLeft += hardLevelParameters.fillAmountToAdd;
		}
	}

	public override bool IsDraggable
	{
		get { return false; }
	}

	public override bool HasGravity
	{
		get { return false; }
	}

	public override bool IsShuffleable
	{
		get { return false; }
	}

	public override int GetPoints(HitCause cause)
	{
		return 100;
	}

	public override void Hit(Hex atCell, HitInfo info)
	{
		if (wasHit || info.preview)
		{
			return;
		}
		wasHit = true;
		TurnsLeft--;
	}

	public override void ResetHitState()
	{
		wasHit = false;
	}

	public override bool CanBeRemoved(HitCause cause)
	{
		return turnsLeft <= 0;
	}
}
