using System.Collections;
using UnityEngine;

/// <summary>
/// Lava pool left by a golem. It blocks its cell and dries up after lifeTime moves; a golem that
/// cannot move refreshes the pool under it.
/// </summary>
public class KetchupStain : Piece
{
	[SerializeField] private int lifeTime = 3;

	public int TurnsLeftToLive { get; private set; }

	protected override void OnSpawned()
	{
		base.OnSpawned();
		TurnsLeftToLive = lifeTime;
		transform.localScale = Vector3.one;
	}

	public override void UpdateFromCellInfo(Level.CellInfo cellInfo)
	{
		base.UpdateFromCellInfo(cellInfo);
		if (cellInfo.fillAmount > 0)
		{
			lifeTime = cellInfo.fillAmount;
		}
		TurnsLeftToLive = lifeTime;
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

	public override bool IsPartOfVictoryAnimation
	{
		get { return false; }
	}

	public void CountDownLife()
	{
		if (TurnsLeftToLive > 0)
		{
			TurnsLeftToLive--;
		}
	}

	public void RefreshLife()
	{
		TurnsLeftToLive = lifeTime;
	}

	public IEnumerator AnimateFadeOut()
	{
		yield return FiberAnimation.ScaleTransform(transform, transform.localScale, Vector3.zero, null, 0.3f);
	}
}
