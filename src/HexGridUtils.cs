using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Layout of the hex board: flat-topped cells in columns, odd columns raised half a cell. Cells
/// are indexed column by column (index = x * numY + y), y 0 being the bottom row, which is the
/// order of the level's cell list and of GenerateHexagonGrid.
/// </summary>
public static class HexGridUtils
{
	/// <summary>
	/// Height of a cell over its width (sqrt(3) / 2).
	/// </summary>
	public const float WIDTH_TO_HEIGHT = 0.8660254f;

	/// <summary>
	/// Width of a cell over its height (2 / sqrt(3)).
	/// </summary>
	public const float HEIGHT_TO_WIDTH = 1.1547005f;

	/// <summary>
	/// Cell centres in index order. Columns are 3/4 of a cell apart; with centered the grid's
	/// centre is at the origin, matching MaskCellGenerator's centring.
	/// </summary>
	public static List<Vector2> GenerateHexagonGrid(float cellSize, int numX, int numY, bool centered)
	{
		float height = cellSize * WIDTH_TO_HEIGHT;
		Vector2 center = centered ? new Vector2((numX - 1) * cellSize * 3f / 4f, (numY - 0.5f) * height) * 0.5f : Vector2.zero;
		var positions = new List<Vector2>(numX * numY);
		for (int x = 0; x < numX; x++)
		{
			for (int y = 0; y < numY; y++)
			{
				float zigZag = (x % 2) * height * 0.5f;
				positions.Add(new Vector2(x * cellSize * 3f / 4f - center.x, y * height + zigZag - center.y));
			}
		}
		return positions;
	}

	public static int GetIndexFromCoord(int numY, int x, int y)
	{
		return x * numY + y;
	}

	public static Coord GetCoordFromIndex(int numY, int index)
	{
		return new Coord(index / numY, index % numY);
	}

	/// <summary>
	/// Coordinate one step from the cell in dir, which may lie outside the grid. COUNT gives the
	/// cell itself.
	/// </summary>
	public static Coord GetNeighboorNoConstraint(int numX, int numY, int index, Direction dir)
	{
		Coord c = GetCoordFromIndex(numY, index);
		// Odd columns sit half a cell higher, so their side neighbours are one row up.
		int odd = (c.x % 2 != 0) ? 1 : 0;
		switch (dir)
		{
			case Direction.Up:
				return new Coord(c.x, c.y + 1);
			case Direction.Down:
				return new Coord(c.x, c.y - 1);
			case Direction.UpRight:
				return new Coord(c.x + 1, c.y + odd);
			case Direction.DownRight:
				return new Coord(c.x + 1, c.y - 1 + odd);
			case Direction.UpLeft:
				return new Coord(c.x - 1, c.y + odd);
			case Direction.DownLeft:
				return new Coord(c.x - 1, c.y - 1 + odd);
			default:
				return c;
		}
	}

	/// <summary>
	/// Index of the neighbour in dir, or -1 outside the grid.
	/// </summary>
	public static int GetNeighboor(int numX, int numY, int index, Direction dir)
	{
		Coord c = GetNeighboorNoConstraint(numX, numY, index, dir);
		if (c.x < 0 || c.y < 0 || c.x >= numX || c.y >= numY)
		{
			return -1;
		}
		return GetIndexFromCoord(numY, c.x, c.y);
	}
}
