/*
 * Places a mask-cell instance on each off-board or disabled hex next to a board cell, so the
 * active board is framed. All masks go under one "MaskCells" object parented to the board, so they
 * can be hidden, shown or destroyed together. GenerateMaskCells must run before HideMaskCells,
 * ShowMaskCells or DestroyAll, because those act on the static container it creates. Each new call
 * replaces that reference with a fresh container.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MaskCellGenerator
{
	/// <summary>
	/// Container from the latest GenerateMaskCells call; the show, hide and destroy methods act
	/// only on this one.
	/// </summary>
	private static GameObject maskCells;
	/// <summary>
	/// Generate a number of masks cell around the current active board in order to hightlight it
	/// </summary>
	/// <param name="maskCell">Mask cell prefab</param>
	public static void GenerateMaskCells (int amountOfCellsOnX, int amountOfCellsOnY, GameObject maskCell, float cellSize,  GameBoard board, List<Hex> boardCells , bool centered = true)
	{
		float height = HexGridUtils.WIDTH_TO_HEIGHT * cellSize;
		
		// With centered, this is half the grid's extent, later subtracted so the masks line up
		// with a centred board. For example, 5 columns with cellSize 1 gives x = (5-1)*0.75 = 3,
		// halved to 1.5.
		Vector2 maskCenter = centered ? new Vector2((amountOfCellsOnX - 1) * (cellSize*3)/4, (amountOfCellsOnY - 0.5f) * height): Vector2.zero;
		maskCenter *= 0.5f;
		maskCells = new GameObject ("MaskCells");
		maskCells.transform.SetParent (board.transform);
		// The container sits at local z -2 relative to the board; each mask's own z is zeroed
		// below, so all masks share that plane.
		maskCells.transform.localPosition = new Vector3 (0f, 0f, -2f);

		Array dirs = Enum.GetValues(typeof(Direction));
		List<int> masksCreated = new List<int> ();

		for(int h = 0; h < boardCells.Count; ++h)
		{
			foreach(Direction dir in dirs)
			{
				Coord coord = HexGridUtils.GetNeighboorNoConstraint(amountOfCellsOnX, amountOfCellsOnY, h, dir);
				int neighbourIndex = HexGridUtils.GetNeighboor(amountOfCellsOnX, amountOfCellsOnY, h, dir);
				// Key for the outside hex, computed with a grid height two larger than the
				// board's; it is used only to detect a hex that was already masked.
				int hashCell = HexGridUtils.GetIndexFromCoord(amountOfCellsOnY+2, coord.x, coord.y);

				// neighbourIndex indexes boardCells, so boardCells must follow the index order
				// that GetNeighboor uses. Several board cells can share one outside neighbour,
				// which is why the key check below is needed.
				if(neighbourIndex == -1 || boardCells[neighbourIndex].Disabled)
				{
					if(!masksCreated.Contains(hashCell))
					{
						
						// Odd columns shift up half a cell height. Sign cancels C#'s negative
						// remainder: x = -1 gives -1 * -1 = +1, the same shift as x = 1.
						float zigZag = Mathf.Sign(coord.x) * (coord.x%2) * height * 0.5f;
					
						Vector3 posCell = new Vector3 (board.transform.localPosition.x + coord.x * 3 /4f * cellSize - maskCenter.x, board.transform.localPosition.y + coord.y * height + zigZag - maskCenter.y, board.transform.localPosition.z);
						GameObject mask = GameObject.Instantiate (maskCell, posCell, boardCells[0].transform.localRotation);
						mask.SetLayerRecursively (boardCells [0].gameObject.layer);
						mask.transform.SetParent (maskCells.transform);
						// Parenting keeps the world position, so local z is reset afterwards to
						// keep the mask in the container's plane.
						mask.transform.localPosition = new Vector3 (mask.transform.localPosition.x, mask.transform.localPosition.y, 0f);
						masksCreated.Add (hashCell);
					}
				}
			}
		}
	}
	
	//-------------------------------------------------------------------------------------
	public static void HideMaskCells ()
	{
		maskCells.SetActive (false);
	}
	
	//-------------------------------------------------------------------------------------
	public static void ShowMaskCells ()
	{
		maskCells.SetActive (true);
	}

	//-------------------------------------------------------------------------------------
	public static void DestroyAll ()
	{
		GameObject.Destroy (maskCells);
	}
	
}
