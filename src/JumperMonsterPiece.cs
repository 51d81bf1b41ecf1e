using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The spider: sits on a web cell, jumps to another web when its cell is hit and spreads webs over
/// neighbouring pieces (GameBoard.SpreadRandomWeb). A hit spider is dizzy for two turns.
/// </summary>
public class JumperMonsterPiece : Piece
{
	public enum MonsterPieceState
	{
		Normal,
		Dizzy,
		DizzyEscaped
	}

	[SerializeField] private AnimationCurve jumpCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	public Hex CurrentCell { get; set; }
	public MonsterPieceState State { get; private set; }

	protected override void OnSpawned()
	{
		base.OnSpawned();
		State = MonsterPieceState.Normal;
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

	public override int GetPoints(HitCause cause)
	{
		return GameConstants.POINTS_FOR_JUMPER_MONSTER;
	}

	/// <summary>
	/// Returning to Normal plays the laugh; other states only store the value.
	/// </summary>
	public void SetState(MonsterPieceState newState)
	{
		if (newState == MonsterPieceState.Normal && State != MonsterPieceState.Normal && Spine != null)
		{
			Spine.PlayAnimation(0, "laugh", false);
			Spine.AddAnimationInQueue(0, "idle", true);
		}
		State = newState;
	}

	public void JumpTo(Hex newCell, bool wasHit, bool playLandingAnimations, float startTime = 0f)
	{
		animFiber.Start(AnimateJumpTo(newCell, wasHit, playLandingAnimations, startTime));
	}

	/// <summary>
	/// CurrentCell changes at once so the board sees the new cell while the jump plays. A jump
	/// because of a hit (wasHit) leaves the spider dizzy.
	/// </summary>
	public IEnumerator AnimateJumpTo(Hex newCell, bool wasHit, bool playLandingAnimations, float startTime)
	{
		Hex oldCell = CurrentCell;
		CurrentCell = newCell;
		if (wasHit)
		{
			State = MonsterPieceState.DizzyEscaped;
		}

		Vector3 from = transform.localPosition;
		Vector3 dest = newCell.transform.localPosition;
		dest.z = -5f;

		yield return FiberHelper.Wait(startTime);

		if (Spine != null && Spine.HasAnimation("jump"))
		{
			Spine.PlayAnimation(0, "jump", false);
		}

		yield return FiberAnimation.Animate(0.35f, jumpCurve, t =>
		{
			transform.localPosition = Vector3.Lerp(from, dest, t) + Vector3.up * Mathf.Sin(t * Mathf.PI) * 150f;
		}, false);
		transform.localPosition = dest;

		if (Spine != null)
		{
			string landing = (wasHit && Spine.HasAnimation("dizzy")) ? "dizzy" : "idle";
			Spine.PlayAnimation(0, landing, true);
			if (playLandingAnimations && Spine.HasAnimation("unhappy"))
			{
				Spine.PlayAnimation(1, "unhappy", false);
			}
		}
	}

	/// <summary>
	/// A web cell the spider can escape to: enabled, holding a web that is not being hit, with no
	/// other spider on it. Neighbouring webs are tried first, then any web on the board.
	/// </summary>
	public Hex FindCellForEscape(List<Hex> boardCells, List<JumperMonsterPiece> allSpiders)
	{
		var neighboors = new List<Hex>(CurrentCell.GetActiveNeighboors());
		neighboors.Shuffle();
		for (int i = 0; i < neighboors.Count; i++)
		{
			if (IsCellCandidateForEscape(neighboors[i], allSpiders))
			{
				return neighboors[i];
			}
		}

		var lottery = new Lottery<Hex>();
		for (int i = 0; i < boardCells.Count; i++)
		{
			if (IsCellCandidateForEscape(boardCells[i], allSpiders))
			{
				lottery.Add(1, boardCells[i]);
			}
		}
		return lottery.PickRandomItem();
	}

	private bool IsCellCandidateForEscape(Hex cell, List<JumperMonsterPiece> allSpiders)
	{
		if (cell == null || cell == CurrentCell || cell.Disabled || cell.hitState.NeedResolving)
		{
			return false;
		}
		if (!cell.HasPieceOfType(PieceType.JumperMonsterObstacle))
		{
			return false;
		}
		for (int i = 0; i < allSpiders.Count; i++)
		{
			if (allSpiders[i] != this && allSpiders[i].CurrentCell == cell)
			{
				return false;
			}
		}
		return true;
	}
}
