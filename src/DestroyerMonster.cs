using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The golem: stands on a lava pool and each move stomps to a piece within two rings, crushing
/// it and leaving a new pool (GameBoard.SpreadRandomCracks). Only cascades remove it.
/// </summary>
public class DestroyerMonster : Piece
{
	public Hex CurrentCell { get; set; }

	/// <summary>
	/// Start delay of the next jump, so several golems stomp one after another.
	/// </summary>
	public float JumpDelay { get; set; }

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

	public override int GetPoints(HitCause cause)
	{
		return 1000;
	}

	public override void AnimateHitState()
	{
		if (Spine != null && Spine.HasAnimation("hit"))
		{
			Spine.PlayAnimation(0, "hit", false);
		}
	}

	/// <summary>
	/// A random option holding an untrapped normal piece or time bomb, not the golem's own cell
	/// and not taken by another golem; null when there is none.
	/// </summary>
	public Hex FindCellToMoveTo(List<Hex> cellOptions, List<DestroyerMonster> allGolems)
	{
		var lottery = new Lottery<Hex>();
		var seen = new HashSet<Hex>();
		for (int i = 0; i < cellOptions.Count; i++)
		{
			Hex cell = cellOptions[i];
			if (cell == null || cell == CurrentCell || cell.Disabled || cell.Trapped || !seen.Add(cell))
			{
				continue;
			}
			if (cell.piece == null || (cell.piece.Type != PieceType.Normal && cell.piece.Type != PieceType.TimeBomb))
			{
				continue;
			}
			bool taken = false;
			for (int g = 0; g < allGolems.Count; g++)
			{
				if (allGolems[g] != this && allGolems[g].CurrentCell == cell)
				{
					taken = true;
					break;
				}
			}
			if (!taken)
			{
				lottery.Add(1, cell);
			}
		}
		return lottery.PickRandomItem();
	}

	/// <summary>
	/// CurrentCell changes at once; the jump plays after the delay.
	/// </summary>
	public IEnumerator AnimateJumpTo(Hex newCell, float delay)
	{
		CurrentCell = newCell;
		Vector3 from = transform.localPosition;
		Vector3 dest = newCell.transform.localPosition;
		dest.z = -4.9f;

		yield return FiberHelper.Wait(delay);

		if (Spine != null && Spine.HasAnimation("jump"))
		{
			Spine.PlayAnimation(0, "jump", false);
			Spine.AddAnimationInQueue(0, "idle", true);
		}

		yield return FiberAnimation.Animate(0.4f, t =>
		{
			transform.localPosition = Vector3.Lerp(from, dest, t) + Vector3.up * Mathf.Sin(t * Mathf.PI) * 200f;
		});
		transform.localPosition = dest;
		Database.Sounds.landAfterDrop.Play();
	}
}
