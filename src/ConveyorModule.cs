/*
 * Groups the board's cells by their conveyorLoop id at level start. After each interaction it
 * rotates the contents of every loop by one cell. For each loop, ResolveAfterInteraction first
 * maps every cell to the neighbour its direction points at, and drops the loop if any such
 * neighbour is missing or belongs to another id. It then takes a snapshot of the pieces and trap
 * flags and moves the creatures. Next it writes the snapshot into each cell's successor and
 * animates all the pieces together. LevelBegin must run first, and it keeps the caller's creature
 * lists rather than copying them.
 */
using System.Collections;
using Fibers;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Conveyor belts: cells sharing a conveyorLoop id form a closed loop, each cell pointing with its
/// direction at the next. After each move everything on a loop (pieces, traps and the creatures
/// standing there) moves one cell along. A loop that does not close on itself does not move.
/// </summary>
public class ConveyorModule
{
	private List<JumperMonsterPiece> spiders;
	private List<Coffee> coffees;
	private List<DestroyerMonster> golems;
	/// <summary>
	/// The key is a conveyorLoop id and the value is that loop's enabled cells in board order. A
	/// negative id means the cell is not on a conveyor.
	/// </summary>
	private readonly Dictionary<int, List<Hex>> loops = new Dictionary<int, List<Hex>>();

	public void LevelBegin(float cellSize, GameBoard board, List<Hex> boardCells, List<JumperMonsterPiece> spiders, List<Coffee> coffees, List<DestroyerMonster> golems)
	{
		this.spiders = spiders;
		this.coffees = coffees;
		this.golems = golems;

		loops.Clear();
		for (int i = 0; i < boardCells.Count; i++)
		{
			Hex cell = boardCells[i];
			if (cell.Disabled || cell.conveyorLoop < 0)
			{
				continue;
			}
			List<Hex> loop;
			if (!loops.TryGetValue(cell.conveyorLoop, out loop))
			{
				loop = new List<Hex>();
				loops[cell.conveyorLoop] = loop;
			}
			loop.Add(cell);
		}
	}

	public IEnumerator ResolveAfterInteraction()
	{
		var animations = new List<IEnumerator>();
		foreach (var kvp in loops)
		{
			List<Hex> loop = kvp.Value;
			// Maps each cell to the cell its contents move into.
			var next = new Dictionary<Hex, Hex>();
			bool closed = true;
			for (int i = 0; i < loop.Count; i++)
			{
				Hex n = loop[i].GetActiveNeighboor(loop[i].direction);
				if (n == null || n.conveyorLoop != kvp.Key)
				{
					closed = false;
					break;
				}
				next[loop[i]] = n;
			}
			if (!closed)
			{
				continue;
			}

			// The snapshot is needed because the writes go in place. In a loop A→B→C→A, setting
			// B.piece to A's piece before reading B would lose B's own piece.
			var pieces = new Dictionary<Hex, Piece>();
			var traps = new Dictionary<Hex, bool>();
			for (int i = 0; i < loop.Count; i++)
			{
				pieces[loop[i]] = loop[i].piece;
				traps[loop[i]] = loop[i].Trapped;
			}

			// Creatures are moved first, against the old places, so none moves twice.
			MoveCreatures(next);

			for (int i = 0; i < loop.Count; i++)
			{
				Hex from = loop[i];
				Hex to = next[from];
				Piece p = pieces[from];
				to.piece = p;
				// The trap flag travels with the cell contents.
				to.Trapped = traps[from];
				if (p != null)
				{
					animations.Add(MovePiece(p.transform, to.transform.localPosition));
				}
			}
		}

		// Pieces on all loops animate in parallel, and this coroutine ends when the last one
		// lands. Creature moves are started on the pool and are not waited for.
		if (animations.Count > 0)
		{
			yield return FiberHelper.RunParallel(animations.ToArray());
		}
	}

	private void MoveCreatures(Dictionary<Hex, Hex> next)
	{
		for (int i = 0; i < spiders.Count; i++)
		{
			Hex to;
			if (spiders[i].CurrentCell != null && next.TryGetValue(spiders[i].CurrentCell, out to))
			{
				spiders[i].CurrentCell = to;
				FiberCtrl.Pool.Run(MovePiece(spiders[i].transform, to.transform.localPosition + Vector3.back * 5f));
			}
		}
		for (int i = 0; i < coffees.Count; i++)
		{
			Hex to;
			if (coffees[i].CurrentCell != null && next.TryGetValue(coffees[i].CurrentCell, out to))
			{
				coffees[i].CurrentCell = to;
				FiberCtrl.Pool.Run(MovePiece(coffees[i].transform, to.transform.localPosition + Vector3.back * 5f));
			}
		}
		for (int i = 0; i < golems.Count; i++)
		{
			Hex to;
			if (golems[i].CurrentCell != null && next.TryGetValue(golems[i].CurrentCell, out to))
			{
				golems[i].CurrentCell = to;
				// Golems sit at -4.9 on z, slightly behind spiders and coffees, which sit at -5.
				FiberCtrl.Pool.Run(MovePiece(golems[i].transform, to.transform.localPosition + Vector3.back * 4.9f));
			}
		}
	}

	/// <summary>
	/// Moves the local position linearly over 0.3 s, then sets the exact target so the final
	/// position does not depend on the last frame's fraction.
	/// </summary>
	private static IEnumerator MovePiece(Transform t, Vector3 to)
	{
		Vector3 from = t.localPosition;
		yield return FiberAnimation.Animate(0.3f, f =>
		{
			t.localPosition = Vector3.Lerp(from, to, f);
		});
		t.localPosition = to;
	}
}
