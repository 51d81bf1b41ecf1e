using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Factory piece: after each move it makes one piece from its cell's spawn list (type chance and
/// cap per type on the board) and sends it to an empty neighbouring cell. With no spawn list it
/// makes normal pieces.
/// </summary>
public class Fridge : Piece
{
	private static readonly List<Hex> reservedCells = new List<Hex>();

	private List<PieceType> spawnList = new List<PieceType>();
	private List<float> spawnProbabilities = new List<float>();
	private List<int> maxAllowedForSpawn = new List<int>();
	private Hex targetCell;

	public override void UpdateFromCellInfo(Level.CellInfo cellInfo)
	{
		base.UpdateFromCellInfo(cellInfo);
		spawnList = new List<PieceType>(cellInfo.spawnList);
		spawnProbabilities = new List<float>(cellInfo.spawnProbabilities);
		maxAllowedForSpawn = new List<int>(cellInfo.maxAllowedForSpawn);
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

	public override bool Removable
	{
		get { return false; }
	}

	public override bool CanBeRemoved(HitCause cause)
	{
		return false;
	}

	public override bool IsPartOfVictoryAnimation
	{
		get { return false; }
	}

	/// <summary>
	/// Picks the type to make and the empty neighbour it goes to (the cell below first); None when
	/// no neighbour is free or every type is at its cap.
	/// </summary>
	public PieceType GetPieceToSpawn(Hex fridgeCell, GameBoard board)
	{
		targetCell = null;
		Hex below = fridgeCell.GetActiveNeighboor(Direction.Down);
		if (IsFreeTarget(below))
		{
			targetCell = below;
		}
		else
		{
			var neighbours = fridgeCell.GetActiveNeighboors();
			for (int i = 0; i < neighbours.Count; i++)
			{
				if (IsFreeTarget(neighbours[i]))
				{
					targetCell = neighbours[i];
					break;
				}
			}
		}
		if (targetCell == null)
		{
			return PieceType.None;
		}

		PieceType type = PieceType.Normal;
		if (spawnList.Count > 0)
		{
			var lottery = new Lottery<PieceType>();
			for (int i = 0; i < spawnList.Count; i++)
			{
				float chance = i < spawnProbabilities.Count ? spawnProbabilities[i] : 1f;
				int max = i < maxAllowedForSpawn.Count ? maxAllowedForSpawn[i] : -1;
				if (max >= 0 && board.GetCellsWithPieceType(spawnList[i]).Count >= max)
				{
					continue;
				}
				lottery.Add(chance, spawnList[i]);
			}
			if (lottery.Count == 0)
			{
				targetCell = null;
				return PieceType.None;
			}
			type = lottery.PickRandomItem();
		}
		reservedCells.Add(targetCell);
		return type;
	}

	private static bool IsFreeTarget(Hex cell)
	{
		return cell != null && !cell.Disabled && cell.IsEmpty && !cell.Trapped && !reservedCells.Contains(cell);
	}

	/// <summary>
	/// Puts the new piece in the chosen cell at once, then moves it there from the fridge.
	/// </summary>
	public IEnumerator AnimatePieceTravel(Piece newPiece)
	{
		Hex target = targetCell;
		targetCell = null;
		if (target == null)
		{
			yield break;
		}
		target.piece = newPiece;
		reservedCells.Remove(target);

		newPiece.ShowChildren();
		Vector3 from = newPiece.transform.localPosition;
		Vector3 to = target.transform.localPosition;
		yield return FiberAnimation.Animate(0.3f, t =>
		{
			newPiece.transform.localPosition = Vector3.Lerp(from, to, t);
			newPiece.transform.localScale = Vector3.one * t;
		});
		newPiece.transform.localPosition = new Vector3(to.x, to.y, 0f);
		newPiece.transform.localScale = Vector3.one;
	}
}
