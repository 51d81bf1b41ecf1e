/*
 * Builds the hex board for a level: one cell object per position from HexGridUtils, each
 * configured from the level's cell data at the same index and appended to the given list. A second
 * pass then links every cell to its neighbours in each direction. Positions and level.cells are
 * paired by index, so level.cells needs at least as many entries as there are positions.
 */
using UnityEngine;
using System.Collections.Generic;
public class GameBoardHelper
{
	public static void BuildBoard(Level level, Hex cellPrefab, GameObject cellsRoot, float cellSize, int numX, int numY, int backgroundLayer, List<Hex> boardCells)
	{
		List<Vector2> gamePositions = HexGridUtils.GenerateHexagonGrid(cellSize, numX, numY, true);
		for (int i = 0; i < gamePositions.Count; i++)
		{
			Hex boardCell = GameObject.Instantiate(cellPrefab);
			boardCell.transform.SetParent(cellsRoot.transform, false);

			Vector2 gridPos = gamePositions[i];
			boardCell.transform.localPosition = new Vector3(gridPos.x, gridPos.y, 0);
			// Named after its index in boardCells, so with an initially empty list, cell i is
			// named "i".
			boardCell.name = boardCells.Count.ToString();
			
			// Height is derived from width through WIDTH_TO_HEIGHT, so every cell shares one
			// aspect ratio.
			boardCell.GetElement().Size = new Vector2(cellSize, cellSize * HexGridUtils.WIDTH_TO_HEIGHT);
			boardCell.conveyorLoop = level.cells[i].conveyorLoop; 
			boardCell.dontSpawnDrops = level.cells[i].dontSpawnDrops; 
			boardCell.dontSpawnBombs = level.cells[i].dontSpawnBombs;
			boardCell.dontSpawn = level.cells[i].dontSpawn;
			boardCell.Highlighted = false;
			boardCell.Masked = false;
			boardCell.HoneyAmount = level.cells[i].slimeAmount;
			boardCell.Trapped = level.cells[i].trapped;
			boardCell.gameObject.SetLayerRecursively(cellsRoot.layer);
            boardCell.Disabled = level.cells[i].cellType == CellType.Disabled;
            boardCell.NoJarCollect = level.cells[i].noJarCollect;
            boardCell.conveyerPivot.SetActive(level.cells[i].cellType == CellType.Conveyor);
            // The arrow rotates around z by the negated direction angle, and it is shown only on
            // conveyor cells.
            boardCell.conveyerPivot.transform.localRotation = Quaternion.Euler(0, 0, -level.cells[i].direction.AngleDegrees());
            boardCell.direction = level.cells[i].direction;

			boardCells.Add(boardCell);
		}

		// Linking runs in a separate pass because a neighbour index may point to a cell that the
		// first loop has not created yet.
		for (int i = 0; i < boardCells.Count; i++) {
			if (boardCells[i] == null) {
				continue;
			}

			for (int dirIndex = 0; dirIndex < (int)Direction.COUNT; dirIndex++) {
				// A negative index means there is no neighbour in that direction, and that side is
				// left unset.
				int neighboorIndex = HexGridUtils.GetNeighboor(numX, numY, i, (Direction)dirIndex);
				if (neighboorIndex >= 0) {
					boardCells[i].SetNeighboor((Direction)dirIndex, boardCells[neighboorIndex]);
				}
			}
		}
	}
}
