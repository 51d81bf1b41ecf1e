/*
 * Creates, places and removes board pieces through a pool named "pieces" that is parented to this
 * object. Initialize must run first. Clear destroys the pool object, after which the other methods
 * have no pool until Initialize runs again. SpawnPiece settles the final type and colour, takes an
 * instance of the matching prefab and sizes it to the board's cell. The two SpawnPieceAt overloads
 * add placement and rotation, and DespawnPiece hands a piece back to the pool. The board is told
 * of every spawn and despawn.
 */
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// Spawns various types of game pieces (e.g. "Normal" and "Special" pieces) using a prefab pool.
/// Use <see cref="SpawnPiece"/>, <see cref="SpawnPieceAt"/> and <see cref="DespawnPiece"/> to interact with the piece pool.
/// </summary>
public class GameBoardPieceSpawner :  MonoBehaviour
{
	// pool for pieces.
	private SpawnPool piecesPool;
	private GameBoard gameBoard;

	public void Initialize(GameBoard pGameBoard)
	{
		this.gameBoard = pGameBoard;

		this.piecesPool = PoolManager.Pools.Create("pieces", this.gameObject);
	}

	public void Clear()
	{
		Destroy(this.piecesPool.gameObject);
		this.piecesPool = null;
	}

	public Piece[] GetAllPieces()
	{
		// Without includeInactive, Unity's GetComponentsInChildren skips inactive children.
		return this.piecesPool.GetComponentsInChildren<Piece>();
	}

	public Piece SpawnPiece(PieceType type, PieceColor color = PieceColor.Red, bool hideElementsAtSpawn = false)
	{
		// An Unknown type becomes a Normal piece with a random colour, replacing whatever colour
		// was passed.
		if (type == PieceType.Unknown)
		{
			type = PieceType.Normal;
			color = ManagerRepository.Get<LevelSession>().GetRandomColor();
		}

		// ConsumePresent is asked only for Normal pieces; when it returns true, the piece becomes
		// a Present instead.
		if (type == PieceType.Normal && ManagerRepository.Get<LevelSession>().ConsumePresent())
			type = PieceType.Present;

		if (color == PieceColor.Unknown)
			color = ManagerRepository.Get<LevelSession>().GetRandomColor();

		Piece piece = piecesPool.Spawn(Database.Pieces.GetPrefabForType(type).transform).GetComponent<Piece>();
		piece.gameObject.SetLayerRecursively(gameObject.layer);
		piece.gameBoard = gameBoard;
		piece.Type = type;
		if (hideElementsAtSpawn)
		{
			piece.HideChildren();
		}
		piece.PieceColor = color;
		piece.GetElement().Size = Vector2.one * gameBoard.CellSize;
		gameBoard.OnSpawnPiece(piece);

		return piece;
	}

	public Piece SpawnPieceAt(Hex cell, PieceType type, PieceColor color = PieceColor.Red, Direction dir = Direction.Up, bool hideElementsAtSpawn = false)
	{
		// Returns null without spawning for a missing, disabled or occupied cell, so callers must
		// check the result.
		if (cell == null || cell.Disabled) return null;
		if (cell.piece != null) return null;

		Piece piece = SpawnPiece(type, color, hideElementsAtSpawn);
		var localPosition = cell.transform.localPosition;
		// The rotation check uses the requested type, not the one SpawnPiece may have swapped in.
		if (type == PieceType.PowerPiece)
		{
			piece.transform.localRotation = Quaternion.Euler(0, 0, -dir.AngleDegrees());
		}
		piece.direction = dir;

		cell.piece = piece;

		piece.transform.localPosition = localPosition;
		piece.ResetHitState();
		return piece;
	}
	
	/// <summary>
	/// Unlike the cell overload, this one places the piece at a raw local position and links it to
	/// no cell.
	/// </summary>
	public Piece SpawnPieceAt(Vector3 pos, PieceType type, PieceColor color, Direction dir = Direction.Up, bool hideElementsAtSpawn = false)
	{
		Piece piece = SpawnPiece(type, color, hideElementsAtSpawn);
		if (type == PieceType.PowerPiece)
		{
			piece.transform.localRotation = Quaternion.Euler(0, 0, -dir.AngleDegrees());
		}
		piece.direction = dir;
		piece.transform.localPosition = pos;
		piece.ResetHitState();
		return piece;
	}

	public void DespawnPiece(Piece piece)
	{
		// The board is notified before the piece goes back to the pool.
		gameBoard.OnDespawnPiece(piece);
		piecesPool.Despawn(piece.transform);
	}
}
