using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One board cell: its piece, its neighbours, the cell features from the level (trap, honey,
/// disabled, conveyor, spawn flags) and the hit state the board fills while resolving a move.
/// </summary>
public class Hex : MonoBehaviour
{
	/// <summary>
	/// Whether grass is drawn on the board at all; GameBoard.ToggleGrass flips it.
	/// </summary>
	public static bool EnabledGrass = true;

	[System.NonSerialized] public Piece piece;

	public BoardCellMesh cellMesh;
	public GameObject conveyerPivot;
	public UISprite trappedSprite;
	public GameObject honey;
	public UISprite honeySprite;
	[SerializeField] private GameObject selectedPivot;
	[SerializeField] private GameObject highlightPivot;
	[SerializeField] private GameObject maskPivot;
	[SerializeField] private GameObject busyBeeFormingPivot;
	[SerializeField] private GameObject arrowPivot;
	[SerializeField] private GameObject conveyorArrow;
	[SerializeField] private GameObject grass;
	[SerializeField] private List<GameObject> grassBlades = new List<GameObject>();

	[System.NonSerialized] public int conveyorLoop = -1;
	[System.NonSerialized] public bool dontSpawn;
	[System.NonSerialized] public bool dontSpawnDrops;
	[System.NonSerialized] public bool dontSpawnBombs;
	[System.NonSerialized] public Direction direction;

	/// <summary>
	/// Lines a power piece fired through this cell this round; the aftermath clears it.
	/// </summary>
	[System.NonSerialized] public List<Direction> markedDirections = new List<Direction>();

	[System.NonSerialized] public HitState hitState = new HitState();

	private readonly Hex[] neighboors = new Hex[(int)Direction.COUNT];

	private bool trapped;
	private int honeyAmount;
	private bool disabled;
	private bool masked;
	private bool highlighted;
	private bool selected;
	private bool showBusyBeeForming;
	private bool showArrow;
	private bool grassEnabled = true;
	private bool hasGrassBlades;

	public bool NoJarCollect { get; set; }

	public bool Trapped
	{
		get { return trapped; }
		set
		{
			trapped = value;
			if (trappedSprite != null)
			{
				trappedSprite.gameObject.SetActive(value);
			}
		}
	}

	public int HoneyAmount
	{
		get { return honeyAmount; }
		set
		{
			honeyAmount = Mathf.Max(0, value);
			if (honey != null)
			{
				honey.SetActive(honeyAmount > 0);
			}
		}
	}

	/// <summary>
	/// A disabled cell is no part of the board: it is hidden and never holds a piece.
	/// </summary>
	public bool Disabled
	{
		get { return disabled; }
		set
		{
			disabled = value;
			gameObject.SetActive(!value);
		}
	}

	public bool Masked
	{
		get { return masked; }
		set
		{
			masked = value;
			SetActive(maskPivot, value);
		}
	}

	public bool Highlighted
	{
		get { return highlighted; }
		set
		{
			highlighted = value;
			SetActive(highlightPivot, value);
		}
	}

	public bool Selected
	{
		get { return selected; }
		set
		{
			selected = value;
			SetActive(selectedPivot, value);
		}
	}

	public bool ShowBusyBeeForming
	{
		get { return showBusyBeeForming; }
		set
		{
			showBusyBeeForming = value;
			SetActive(busyBeeFormingPivot, value);
		}
	}

	/// <summary>
	/// Marks a drop-piece pickup cell.
	/// </summary>
	public bool ShowArrow
	{
		get { return showArrow; }
		set
		{
			showArrow = value;
			SetActive(arrowPivot, value);
		}
	}

	public bool GrassEnabled
	{
		get { return grassEnabled; }
		set
		{
			grassEnabled = value;
			SetActive(grass, value && EnabledGrass && hasGrassBlades && !disabled);
		}
	}

	public bool IsEmpty
	{
		get { return piece == null; }
	}

	public void MarkAsEmpty()
	{
		piece = null;
	}

	public bool HasPieceOfType(PieceType type)
	{
		return piece != null && piece.Type == type;
	}

	/// <summary>
	/// Whether a piece of this type may be placed here by spawning or conversion.
	/// </summary>
	public bool CanSpawnPiece(PieceType type)
	{
		if (disabled || trapped)
		{
			return false;
		}
		switch (type)
		{
			case PieceType.TimeBomb:
				return !dontSpawnBombs;
			case PieceType.DropPiece:
				return !dontSpawnDrops;
			default:
				return true;
		}
	}

	// neighbours

	public void SetNeighboor(Direction dir, Hex neighboor)
	{
		neighboors[(int)dir] = neighboor;
	}

	public Hex GetNeighboor(Direction dir)
	{
		if (dir == Direction.COUNT)
		{
			return this;
		}
		return neighboors[(int)dir];
	}

	/// <summary>
	/// The neighbour in dir unless it is missing or disabled.
	/// </summary>
	public Hex GetActiveNeighboor(Direction dir)
	{
		Hex n = GetNeighboor(dir);
		return (n != null && !n.Disabled) ? n : null;
	}

	/// <summary>
	/// Every existing neighbour, disabled ones included, in direction order.
	/// </summary>
	public List<Hex> GetNeighboors()
	{
		var list = new List<Hex>((int)Direction.COUNT);
		for (int i = 0; i < (int)Direction.COUNT; i++)
		{
			if (neighboors[i] != null)
			{
				list.Add(neighboors[i]);
			}
		}
		return list;
	}

	/// <summary>
	/// Every neighbour that is part of the board, in direction order.
	/// </summary>
	public List<Hex> GetActiveNeighboors()
	{
		var list = new List<Hex>((int)Direction.COUNT);
		for (int i = 0; i < (int)Direction.COUNT; i++)
		{
			if (neighboors[i] != null && !neighboors[i].Disabled)
			{
				list.Add(neighboors[i]);
			}
		}
		return list;
	}

	/// <summary>
	/// The cells from this one (excluded) to the edge of the grid in dir, disabled ones included.
	/// </summary>
	public List<Hex> GetRowOfNeighboors(Direction dir)
	{
		var row = new List<Hex>();
		Hex n = GetNeighboor(dir);
		while (n != null && n != this && row.Count < 64)
		{
			row.Add(n);
			n = n.GetNeighboor(dir);
		}
		return row;
	}

	/// <summary>
	/// Direction in which the given neighbour lies; COUNT when it is no neighbour.
	/// </summary>
	public Direction GetDirectionFromNeighboor(Hex neighboor)
	{
		for (int i = 0; i < (int)Direction.COUNT; i++)
		{
			if (neighboors[i] == neighboor && neighboor != null)
			{
				return (Direction)i;
			}
		}
		return Direction.COUNT;
	}

	// hits

	/// <summary>
	/// Adds one hit to this cell's state. Chain cells are cleared and lose their trap and honey;
	/// splash only damages pieces that can take it (obstacles, creatures) and never clears a free
	/// piece; a cascade clears like a chain and sets off the special piece in the cell once. The
	/// chain tip also sets off the special pieces the chain carried (cascadingPieces).
	/// </summary>
	public void CalculateHitState(HitInfo info)
	{
		if (disabled)
		{
			return;
		}

		bool firstHit = !hitState.NeedResolving;
		bool pieceHit = piece != null && piece.CanBeHit(info.cause);
		bool strongHit = info.cause != HitCause.SplashDamage;

		if (!pieceHit && !(strongHit && (trapped || honeyAmount > 0)))
		{
			return;
		}

		if (firstHit || info.timing < hitState.timing)
		{
			hitState.timing = info.timing;
		}
		if (firstHit || (info.cause > hitState.cause && !hitState.cascaded))
		{
			hitState.cause = info.cause;
		}

		if (strongHit)
		{
			hitState.removeTrap |= trapped;
			hitState.removeHoney |= honeyAmount > 0;
		}

		if (piece != null)
		{
			if (!hitState.hasBeenHit && (pieceHit || (strongHit && trapped)))
			{
				hitState.points += GetPointsForHit(info);
			}
			hitState.hasBeenHit = true;
			// Drop pieces are only collected at the bottom of the board, never cleared by hits.
			if (piece.Type != PieceType.DropPiece)
			{
				hitState.shouldBeCleared = true;
			}
			if (pieceHit)
			{
				piece.Hit(this, info);
			}
		}

		if (info.cause == HitCause.DragChain && info.cascadingPieces != null && info.cascadingPieces.Count > 0)
		{
			var carried = new List<Piece>(info.cascadingPieces);
			for (int i = 0; i < carried.Count; i++)
			{
				Piece p = carried[i];
				Hex ownCell = p.gameBoard != null ? p.gameBoard.FindCellWithPiece(p) : null;
				if (ownCell != null)
				{
					if (ownCell.hitState.cascaded)
					{
						continue;
					}
					ownCell.hitState.cascaded = true;
				}
				HitInfo cascadeInfo = info;
				cascadeInfo.cascadingPieces = null;
				cascadeInfo.timing = hitState.timing + i;
				p.Cascade(this, cascadeInfo);
			}
		}
		else if (info.cause == HitCause.Cascade && piece != null && !hitState.cascaded)
		{
			hitState.cascaded = true;
			piece.Cascade(this, info);
		}
	}

	/// <summary>
	/// Chain cells score 10 per position in the chain (10, 20, 30 ...), cascades 20 per power
	/// level, plus what the piece itself is worth; splash on a draggable piece scores nothing.
	/// </summary>
	private int GetPointsForHit(HitInfo info)
	{
		int points = 0;
		switch (info.cause)
		{
			case HitCause.DragChain:
				points = 10 * (Mathf.Max(0, info.dragChainIndex) + 1);
				break;
			case HitCause.Cascade:
				points = 20 * Mathf.Max(1, info.powerbeeMultiplier);
				break;
			case HitCause.SplashDamage:
				if (piece.IsDraggable)
				{
					return 0;
				}
				break;
		}
		return points + piece.GetPoints(info.cause);
	}

	public void PreviewHitState()
	{
		if (piece != null)
		{
			piece.PreviewHitState();
		}
	}

	public void ResetHitState()
	{
		hitState.Reset();
		markedDirections.Clear();
		if (piece != null)
		{
			piece.ResetHitState();
		}
	}

	// visuals

	public void CheckConveyorArrowVisibility()
	{
		bool visible = conveyorLoop >= 0 && !disabled && conveyerPivot != null && conveyerPivot.activeSelf;
		SetActive(conveyorArrow, visible);
	}

	/// <summary>
	/// Draws a border on each side that faces the edge of the board or a disabled cell.
	/// </summary>
	public void UpdateCellMesh()
	{
		if (cellMesh == null)
		{
			return;
		}
		int bits = 0;
		for (int i = 0; i < (int)Direction.COUNT; i++)
		{
			if (neighboors[i] == null || neighboors[i].Disabled)
			{
				bits |= 1 << i;
			}
		}
		cellMesh.SideBits = bits;
		cellMesh.MarkAsChanged();
	}

	/// <summary>
	/// Turns on a random subset of the grass blades for an empty cell.
	/// </summary>
	public void SetGrassBlades()
	{
		hasGrassBlades = true;
		for (int i = 0; i < grassBlades.Count; i++)
		{
			if (grassBlades[i] != null)
			{
				grassBlades[i].SetActive(UnityEngine.Random.value < 0.5f);
			}
		}
		GrassEnabled = grassEnabled;
	}

	public void ShowHoney()
	{
		if (honey != null)
		{
			honey.SetActive(honeyAmount > 0);
		}
	}

	private static void SetActive(GameObject go, bool active)
	{
		if (go != null && go.activeSelf != active)
		{
			go.SetActive(active);
		}
	}
}
