/*
 * Runs a match-three-style game on a hex grid. It builds cells and pieces from a Level asset,
 * turns presses and drags over cells into a chain of drag-compatible pieces, and on release runs a
 * turn coroutine on resolveFiber. The turn computes hit states, clears pieces, awards points,
 * creates power pieces, drops and refills columns, and then lets jumper monsters, coffees and
 * destroyer monsters spread. The shared state is boardCells (one Hex per grid position, in the
 * index order HexGridUtils uses), draggedCellChain, the per-turn TurnState and the monster lists,
 * which OnSpawnPiece and OnDespawnPiece keep current. Initialize must run first, because it
 * fetches the managers, creates the spawner and cell root, and builds the board; boosters and the
 * aftermath reuse ResolveAfterInteraction and ResolvePieces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static GameFlow;
using Fibers;
using UnityEngine;
using NinjaUI;

public class GameBoard : MonoBehaviour {

	public System.Action<TutorialStep> TutorialStepStarted;
	public System.Action<TutorialStep> TutorialStepCompleted;

	[SerializeField] private Hex cellPrefab;
	[SerializeField] private GameObject maskCell;
	[SerializeField] private SimpleTrailMesh selectionTrail;
	[SerializeField] private TutorialFinger tutorialFinger;
	[SerializeField] private Transform conveyorArrowTr;

	/// <summary>
	/// Copied onto every cell mesh's borderSize in UpdateBoardCellParameters.
	/// </summary>
	[SerializeField] private float cellBorderSize = 0.33f;
	[SerializeField] private Vector2 cellShadowOffset = Vector2.one;
	/// <summary>
	/// Indexed by the 0..2 colour index computed in UpdateBoardCellParameters, together with
	/// borderMaterials, so both arrays need at least three entries.
	/// </summary>
	[SerializeField] private Color[] cellColors = new Color[3];
	[SerializeField] private Color cellShadowColor = Color.black;
	[SerializeField] private Material[] borderMaterials = new Material[3];

	/// <summary>
	/// Gates CountDownIdle. ResolveAfterInteraction clears it while a turn resolves and sets it
	/// again, together with a zeroed idle time, when the turn ends.
	/// </summary>
	[SerializeField] private bool countIdle = false;

	/// <summary>
	/// Per-turn tallies. ResolveTurn replaces the instance at the start of every player turn, and
	/// ResolveAfterInteraction and SendSpecificAchievementEvents read it after pieces are resolved
	/// to choose punchlines, present messages and achievement events.
	/// </summary>
	private class TurnState {
		
		/// <summary>
		/// Highest degree requested through WantPunchline this turn; 0 means no punchline is shown.
		/// </summary>
		public int punchlineDegree = 0;
		/// <summary>
		/// Incremented by HandleGameEvent once per BusyBeeCreated event; at 2 or more,
		/// ResolveAfterInteraction asks for a punchline of degree count minus one.
		/// </summary>
		public int numPowerPiecesCascadedThisTurn = 0;
		
		public bool anyWebRemovedThisTurn = false;
		public bool anyIceRemovedThisTurn = false;
		
		private Dictionary<PieceType, int> numPiecesRemovedThisTurn = new Dictionary<PieceType, int>();
		
		/// <summary>
		/// The first removal of a type inserts a count of 1; later removals of that type add to it.
		/// </summary>
		public void AddRemovedPiece(PieceType t) {
			if (numPiecesRemovedThisTurn.ContainsKey(t))
				numPiecesRemovedThisTurn[t] += 1;
			else
				numPiecesRemovedThisTurn.Add(t, 1);
		}
		
		/// <summary>
		/// Types never removed this turn report 0 rather than throwing.
		/// </summary>
		public int NumPieceTypeRemoved(PieceType t) {
			if (numPiecesRemovedThisTurn.ContainsKey(t))
				return numPiecesRemovedThisTurn[t];
			return 0;
		}
		
		/// <summary>
		/// Sums the per-type counts, e.g. 3 Normal and 1 TimeBomb give 4.
		/// </summary>
		public int TotalPiecesRemoved() {
			int numCleared = 0;
			foreach (KeyValuePair<PieceType, int> kvp in numPiecesRemovedThisTurn) {
				numCleared += kvp.Value;
			}
			return numCleared;
		}
	}
	
	/// <summary>
	/// Set only through UpdateData, which rejects assets that are not a Level.
	/// </summary>
	private Level level;
	private GameFlow.LevelFlowParameters levelData;
	private GameView gameView;
	private GameBoardPieceSpawner gameBoardPieceSpawner;
	private GameBoardTutorial gameBoardTutorial;
	private CollectedObjectiveController collectedObjectiveController;
	private Aftermath aftermath;
	private ConveyorModule conveyorModule = new ConveyorModule();
	
	/// <summary>
	/// Grid width and height; with HexGridUtils they map a column x and row y to an index into
	/// boardCells.
	/// </summary>
	private const int numX = Level.NUM_CELLS_X;
	private const int numY = Level.NUM_CELLS_Y;
	
	/// <summary>
	/// Overwritten in Initialize before the board is built; cell placement, mask generation, spawn
	/// offsets and touch radii all scale with it.
	/// </summary>
	private float CELL_SIZE = 112f;
	
	/// <summary>
	/// Filled by GameBoardHelper.BuildBoard. Both level.cells[i] and HexGridUtils.GetIndexFromCoord
	/// address it by the same index, so its order must match the grid order.
	/// </summary>
	private List<Hex> boardCells = new List<Hex>();
	/// <summary>
	/// Cells in the order the finger reached them; the last entry is the tip that the next dragged
	/// cell must neighbour.
	/// </summary>
	private List<Hex> draggedCellChain = new List<Hex>();
	private GameObject cellsRoot;
	
	/// <summary>
	/// While this fiber runs, IsResolving is true and OnPress and OnDrag ignore input.
	/// </summary>
	private Fiber resolveFiber = new Fiber();
	private Fiber idlePlayerFiber = new Fiber();
	
	private List<JumperMonsterPiece> allJumperMonsters = new List<JumperMonsterPiece>();
	private List<Coffee> allCoffees = new List<Coffee>();
	private List<DestroyerMonster> allDestroyerMonsters = new List<DestroyerMonster>();
	
	private float timeForNextRandomAnimation;

	/// <summary>
	/// Starts at 12 and is reduced by the chain length on turns that earn no power piece; once it
	/// reaches 0 or below, CreateNewPowerPieces grants one free power piece and resets it to 12.
	/// </summary>
	private int larvasLeftForFreePowerBee;

	/// <summary>
	/// Cells that had honey when the board was built; PlayHoneyAttentionAnimation moves their honey
	/// forward in depth while the spawn animation plays.
	/// </summary>
	private List<Hex> honeyCells = new List<Hex>();
	/// <summary>
	/// Seconds of idleness, counted by CountDownIdle, before the honey highlight plays.
	/// </summary>
	private int maxIdleTime = 5;
	private int currentIdleTime;

	private int backgroundLayer;

	private TurnState turnState = new TurnState();
	/// <summary>
	/// Accumulated by GivePoints during a resolve and shown, then zeroed, by SpawnTurnPoints.
	/// </summary>
	public int TurnPoints { get; set; }
	
	// accesses
	
	private static GameBoard instance = null;
	/// <summary>
	/// Null until Initialize runs; the last board to be initialized wins.
	/// </summary>
	public static GameBoard Instance { get { return instance; } }
	
	public bool BoardIsBuilt { get; private set; }
	public List<Hex> BoardCells { get { return boardCells; } }
	public float CellSize { get { return CELL_SIZE; } }
	/// <summary>
	/// True while a bomb target cell or an extra-moves decision is pending.
	/// </summary>
	public bool IsWaitingForBoosterAcceptance { get { return IsSelectingCellToBomb || IsDecidingForExtraMoves; } }
	public bool AfterWin { get; protected set; }
	
	/// <summary>
	/// Returns 0 when no board has been initialized, so callers need no null check.
	/// </summary>
	public static int GetDragChainCount() {
		if (instance == null)
			return 0;
		return instance.draggedCellChain.Count;
	}
	
	// events
	public event Action<List<Hex>, int> OnChainModified;
	public event Action OnChainRelease;
	
	// build, setup and destroy
	
	public void Initialize(GameFlow.LevelFlowParameters setupParameters, GameView gameView, CollectedObjectiveController collectedObjectiveController, int backgroundLayer) {

		// The order matters. The managers are fetched first because BuildBoardFromLevel sets the
		// session state; UpdateData must set level before GameBoardTutorial and the build read it;
		// cellsRoot and CELL_SIZE must exist before BuildBoardFromLevel parents and places cells.
		gameEventManager = VelviNia.Foundation.ManagerRepository.Get<GameEventManager>();
		levelSession = VelviNia.Foundation.ManagerRepository.Get<LevelSession>();

		this.backgroundLayer = backgroundLayer;

		UpdateData(setupParameters);
		this.gameView = gameView;
		this.collectedObjectiveController = collectedObjectiveController;

		// Aftermath events are re-raised through this board's own AftermathStarted and
		// AftermathEnded events, so listeners only subscribe here.
		aftermath = new Aftermath(this);
		aftermath.AftermathStarted += AftermathStartedHandler;
		aftermath.AftermathEnded += AftermathEndedHandler;
		
		// Spawned pieces live under this child at z -3, on the board's layer, so they draw in
		// front of the cells.
		GameObject pieceSpawnGo = new GameObject("PiecesSpawner");
		pieceSpawnGo.transform.parent = transform;
		pieceSpawnGo.transform.localPosition = new Vector3(0f, 0f, -3f);
		pieceSpawnGo.SetLayerRecursively(gameObject.layer);
		
		gameBoardPieceSpawner = pieceSpawnGo.AddComponent<GameBoardPieceSpawner>();
		gameBoardPieceSpawner.Initialize(this);
		gameBoardTutorial = new GameBoardTutorial(this, level, tutorialFinger);

		// Same starting value that CreateNewPowerPieces resets the free power piece counter to.
		larvasLeftForFreePowerBee = 12;
		
		gameEventManager.OnGameEvent += HandleGameEvent;

		instance = this;
		
		CELL_SIZE = 88.37209f;
		
		cellsRoot = new GameObject("BoardCells");
		cellsRoot.SetLayerRecursively(gameObject.layer);
		cellsRoot.transform.SetParent(transform, false);
		cellsRoot.transform.localPosition = Vector3.zero;
		
		BuildBoardFromLevel();
		
		// Paired with GrassUpdater.StopUpdating in OnDestroy.
		GrassUpdater.StartUpdate();
	}

	/// <summary>
	/// Forwards the Aftermath event only when something is subscribed.
	/// </summary>
	void AftermathStartedHandler ()
	{
		if (AftermathStarted != null) {
			AftermathStarted ();
		}
	}

	void AftermathEndedHandler ()
	{
		if (AftermathEnded != null) {
			AftermathEnded ();
		}
	}

	public event System.Action AftermathStarted;

	public event System.Action AftermathEnded;
	
	/// <summary>
	/// Throws ArgumentException when the proxy's asset is not a Level; in that case the level field
	/// keeps its previous value.
	/// </summary>
	public void UpdateData(GameFlow.LevelFlowParameters setupParameters) {
		levelData = setupParameters;
		Level levelAsset = levelData.levelProxy.LevelAsset as Level;
		if (levelAsset == null) {
			throw new ArgumentException("Provided level is null! Make sure the LevelAssetBase passed to GameLogic is of type Level.cs!");
		}
		level = levelAsset;
	}
	
	/// <summary>
	/// Empties the board and the monster lists without rebuilding it. Monsters are not stored in
	/// cell.piece, so they are despawned separately from the cell pieces.
	/// </summary>
	public void Reset() {
		for (int i = 0; i < boardCells.Count; i++) {
			Piece p = boardCells[i].piece;
			if (p != null) {
				DespawnPiece(p);
			}
		}
		boardCells.Clear();
		honeyCells.Clear();
		
		// Removes the mask cells that BuildBoardFromLevel generated.
		MaskCellGenerator.DestroyAll();
		
		int numChildren = cellsRoot.transform.childCount;
		// Walks from the last child to the first because each Destroy detaches a child and would
		// shift lower indices.
		for (int i = numChildren-1; i >= 0; i--) {
			Destroy(cellsRoot.transform.GetChild(i).gameObject);
		}
		
		// Walking from the end keeps the remaining indices valid even if despawning removes the
		// entry from this list, which OnDespawnPiece does for this type.
		for (int i = allJumperMonsters.Count - 1; i >= 0; --i) {
			DespawnPiece(allJumperMonsters[i]);
		}
		allJumperMonsters.Clear();
		
		for (int i = allDestroyerMonsters.Count - 1; i >= 0; i--) {
			DespawnPiece(allDestroyerMonsters[i]);
		}
		allDestroyerMonsters.Clear();
		
		for (int i = allCoffees.Count - 1; i >= 0; i--) {
			DespawnPiece(allCoffees[i]);
		}
		allCoffees.Clear();
	}

	/// <summary>
	/// Undoes the event subscription and grass updates started in Initialize and stops the idle
	/// fiber.
	/// </summary>
	void OnDestroy() {
		gameEventManager.OnGameEvent -= HandleGameEvent;
		idlePlayerFiber.Terminate();
		
		GrassUpdater.StopUpdating();
	}
	
	/// <summary>
	/// Destroys the cell objects and empties the cell list, but leaves the honey and monster lists
	/// alone.
	/// </summary>
	public void Clear() {
		Destroy(cellsRoot);
		cellsRoot = null;
		
		boardCells.Clear();
		
		gameBoardPieceSpawner.Clear();
	}

	public void StartIdleCountdown() {
		countIdle = true;
		idlePlayerFiber.Start(CountDownIdle());
	}

	/// <summary>
	/// Ticks once per second. When counting is on and the count reaches maxIdleTime, it plays the
	/// honey highlight with every duration doubled (multiplier 2) and starts over;
	/// ResolveAfterInteraction also zeroes the count after each turn.
	/// </summary>
	IEnumerator CountDownIdle() {
		while (true) {
			yield return FiberHelper.Wait(1f);
			
			if(!countIdle) continue;
			
			currentIdleTime++;
			
			if (currentIdleTime == maxIdleTime)
			{
				yield return PlayHoneyAttentionAnimation(false, 2f);
				currentIdleTime = 0;
			}
		}
	}
	
	/// <summary>
	/// Creates cells, colours, masks and the initial pieces, hands the monster lists to the
	/// conveyor module, switches the session to Playing and makes sure at least one chain exists.
	/// Without a cell prefab it returns early and BoardIsBuilt stays false.
	/// </summary>
	public void BuildBoardFromLevel() {
		
		BoardIsBuilt = false;
		
		if (cellPrefab == null) {
			return;
		}
		
		allCoffees.Clear();
		allJumperMonsters.Clear();
		allDestroyerMonsters.Clear();
		
		GameBoardHelper.BuildBoard(level, cellPrefab, cellsRoot, CELL_SIZE, numX, numY, backgroundLayer, boardCells);
		
		// Colours and border materials are applied before mask generation and the per-cell mesh
		// update below.
		UpdateBoardCellParameters();
		MaskCellGenerator.GenerateMaskCells(numX, numY, maskCell, CELL_SIZE, this, boardCells, true);
		
		for (int i = 0; i < boardCells.Count; i++) {
			
			Hex cell = boardCells[i];
			
			cell.CheckConveyorArrowVisibility();
			
			if (cell.HoneyAmount > 0) {
				honeyCells.Add(cell);
			}
			
			if (!cell.Disabled) {
				cell.UpdateCellMesh();
			}
			
			// On drop-piece levels, an arrow marks every cell that has no active neighbour Down,
			// DownLeft or DownRight, which are the cells where CollectDropPieces picks drop pieces
			// up.
			if (level.goalType == GoalType.CollectDropPieces) {
				if (IsDropPiecePickupTarget(cell))
					cell.ShowArrow = true;
			}
			
			// Disabled cells and cells that already hold a piece get no grass and no spawned
			// piece.
			if (cell.Disabled || cell.piece != null) {
				continue;
			}
			
			cell.SetGrassBlades();
			
			// Relies on level.cells using the same index order as boardCells.
			Level.CellInfo cellData = level.cells[i];
			
			if (cellData.PieceType == PieceType.None) {
				continue;
			}
			
			Piece piece = null;
			
			// Monster cells hold an obstacle piece in cell.piece. The monster itself is a separate
			// piece placed in front of it along z and linked only through CurrentCell, which is
			// why the board tracks monsters in their own lists.
			if (cellData.PieceType == PieceType.JumperMonster) {
				piece = SpawnPieceAt(cell, PieceType.JumperMonsterObstacle);
				
				JumperMonsterPiece jumperLarva = SpawnPieceAt(piece.transform.localPosition + Vector3.back * 5f, PieceType.JumperMonster, PieceColor.Red).GetComponent<JumperMonsterPiece>();
				jumperLarva.CurrentCell = cell;
				
			} else if (cellData.PieceType == PieceType.Coffee) {
				// A coffee sits over a normal coloured piece and traps the cell, so the piece
				// below cannot be removed until the trap goes.
				piece = SpawnPieceAt(cell, PieceType.Normal, cellData.PieceColor, cellData.direction);
				
				Coffee coffee = SpawnPieceAt(piece.transform.localPosition + Vector3.back * 5f, PieceType.Coffee, PieceColor.Red).GetComponent<Coffee>();
				
				cell.Trapped = true;
				coffee.CurrentCell = cell;
			}
			else if (cellData.PieceType == PieceType.StompMonster) {
				piece = SpawnPieceAt(cell, PieceType.StompMonsterObstacle);
				
				DestroyerMonster golem = SpawnPieceAt(piece.transform.localPosition + Vector3.back * 4.9f, PieceType.StompMonster, PieceColor.Red).GetComponent<DestroyerMonster>();
				golem.CurrentCell = cell;
			}
			else if (cellData.PieceType == PieceType.StompMonsterObstacle) {
				piece = SpawnPieceAt(cell, PieceType.StompMonsterObstacle);
			}
			else {
				piece = SpawnPieceAt(cell, cellData.PieceType, cellData.PieceColor, cellData.direction);
			}
			
			piece.name = "Piece " + i;
			
			piece.UpdateFromCellInfo(cellData);
			// Only frozen pieces on hard FreePieces levels take the extra hard-level parameters;
			// the cast relies on FrozenPiece being spawned as a FillSpot.
			if (level.goalType == GoalType.FreePieces && levelData.levelProxy.LevelDifficulty == LevelDifficulty.Hard) {
				if (cellData.PieceType == PieceType.FrozenPiece) {
					FillSpot freeze = (FillSpot)piece;
					freeze.UpdateWithHardLevelInfo(level.hardLevelParameters);
				}
			}
			// Pieces stay hidden until PlayPiecesSpawnAnimation or
			// PlayPiecesSpawnAnimationFirstLevel reveals them.
			piece.HideDuringBoardBuildup();
		}
		
		conveyorModule.LevelBegin(CELL_SIZE, this, boardCells, allJumperMonsters, allCoffees, allDestroyerMonsters);
		
		BoardIsBuilt = true;
		
		levelSession.SetState(LevelSession.SessionState.Playing);
		// When no chain is possible on the fresh board, this recolours a group of three pieces so
		// that one is.
		EnsurePossibleChains();
	}
	
	/// <summary>
	/// Builds one serial animation per spawned piece: wait, scale from 0 to 1.4 in 0.15 s, back to
	/// 1 in 0.15 s, then particles. All of them run in parallel, so only the growing delay staggers
	/// them; with a step of 0.05 s, pieces start at 0, 0.05 and 0.1 s.
	/// </summary>
	public IEnumerator PlayPiecesSpawnAnimation() {
		
		List<IEnumerator> defferedList = new List<IEnumerator>();
		
		float delay = 0f;
		var pieces = gameBoardPieceSpawner.GetAllPieces();
		foreach (Piece p in pieces) {
			defferedList.Add(
				FiberHelper.RunSerial(
					FiberHelper.Wait(delay),
					FiberAnimation.ScaleTransform(p.transform, Vector3.zero, Vector3.one * 1.4f, null, 0.15f),
					FiberAnimation.ScaleTransform(p.transform, Vector3.one * 1.4f, Vector3.one, null, 0.15f),
					p.PlayParticles()
				)
			);
			
			delay += level.useSlowBuildupAnimations ? gameView.boardBuildupInfo.pieceAnimationSlow : gameView.boardBuildupInfo.pieceAnimationNormal;
		}
		
		yield return FiberHelper.RunParallel(defferedList.ToArray());
	}
	
	public void ToggleGrass() {
		// The static flag is flipped once and then pushed to every cell, so all cells end up
		// matching it.
		Hex.EnabledGrass = !Hex.EnabledGrass;
		
		foreach (Hex cell in boardCells)
		{
			cell.GrassEnabled = Hex.EnabledGrass;
		}
	}
	
	/// <summary>
	/// Scales the board so the bounds of its active cells fit the reference box, caps the scale at
	/// 1.6, and returns the offset that centres it. The position is applied only when keepPosition
	/// is false.
	/// </summary>
	public Vector3 ScaleBoard(UIElement referenceBox, bool keepPosition, float zOverride = 0f) {
		
		// The size is negative, so the starting min is far above the max. The first Encapsulate
		// then replaces both with the first cell's extents, and the starting box contributes
		// nothing.
		Bounds allCellsBounds = new Bounds(Vector3.zero, new Vector3(-9999, -9999, 0));
		for (int i = 0; i < boardCells.Count; i++) {
			
			Hex cell = boardCells[i];
			
			if (!cell.gameObject.activeSelf)
				continue;
			
			Vector2 elementSize = UIElementExtensions.GetElementSize(cell);
			allCellsBounds.Encapsulate(new Bounds(cell.transform.localPosition, elementSize));
			
			// Grass is shown only when the aspect ratio is 1 or wider.
			cell.GrassEnabled = UIViewManager.Instance.CurrentAspectRatio >= 1.0f;
		}
		
		Vector2 allCellSize = UIUtility.CorrectSizeToAspect(referenceBox.Size, allCellsBounds.size.x / allCellsBounds.size.y, AspectCorrection.Fit);
		// The smaller ratio keeps both axes inside the box, e.g. bounds of 800x1000 fitted to
		// 600x750 give 0.75.
		float targetScale = Mathf.Min(allCellSize.x / allCellsBounds.size.x, allCellSize.y / allCellsBounds.size.y);
		targetScale = Mathf.Min(targetScale, 1.6f);
		transform.localScale = new Vector3(targetScale, targetScale, 1f);
		// Negating the bounds centre and scaling it moves the middle of the cells onto the
		// reference box position; z comes from zOverride.
		Vector3 posOffset = new Vector3(-allCellsBounds.center.x, -allCellsBounds.center.y, zOverride) * targetScale;
		
		if (levelSession.LevelId == 0 && levelSession.LevelType == LevelType.Normal)
		{
			posOffset.y -= 80;
		}
		
		// Drop-piece levels on screens narrower than 1.9 shrink the board a further 0.93 and shift
		// it up by 27.
		if (levelSession.Level.goalType == GoalType.CollectDropPieces && UIViewManager.Instance.CurrentAspectRatio < 1.90f) {
			float scaleModifier = 0.93f;
			posOffset.y += 27f;
			transform.localScale = new Vector3(transform.localScale.x * scaleModifier, transform.localScale.x * scaleModifier, 1);
		}
		
		if (!keepPosition) {
			transform.position = referenceBox.transform.position + posOffset;
		}
		return posOffset;
	}

	/// <summary>
	/// The first-level variant animates only Normal pieces. Each one first snaps to the theater
	/// spawn point, waits its staggered delay, then grows from flat while flying to its cell, and
	/// ends with particles.
	/// </summary>
	public IEnumerator PlayPiecesSpawnAnimationFirstLevel() {
		GameplayTheater theater = GameplayTheater.Instance;
		
		List<IEnumerator> defferedList = new List<IEnumerator>();
		
		float delay = 0f;
		for (int i = 0; i < BoardCells.Count; i++) {
			
			Hex cell = boardCells[i];
			
			if (cell.Disabled || cell.piece == null || cell.piece.Type != PieceType.Normal)
			    continue;
			
			Piece p = cell.piece;
			defferedList.Add(
				FiberHelper.RunSerial(
					FiberAnimation.MoveTransform(p.transform, p.transform.position, theater.PiecesSpawnPosition.transform.position), 
					FiberHelper.Wait(delay),
					FiberHelper.RunParallel(
						FiberAnimation.ScaleTransform(p.transform, new Vector3(0,0,0.987f), Vector3.one, null, 0.15f),
						MovePieceToCurrentCell(p, cell)
					),
					p.PlayParticles()
				)
			);
			
			delay += level.useSlowBuildupAnimations ? gameView.boardBuildupInfo.pieceAnimationSlow : gameView.boardBuildupInfo.pieceAnimationNormal;
		}
		
		yield return FiberHelper.RunParallel(defferedList.ToArray());
	}

	/// <summary>
	/// Flies the piece from the spawn point to its cell in 0.5 s. The horizontal position follows
	/// the curve stored in yCurve and the vertical position the one in xCurve, and LerpUnclamped
	/// lets the back-style curves overshoot the end points. A squash of up to 1.4x0.7 and a dip of
	/// 10 units then follow the dropEndWobble curve.
	/// </summary>
	private IEnumerator MovePieceToCurrentCell(Piece piece, Hex targetCell) {
		yield return FiberAnimation.Animate(0.5f, f => {

			Vector3 startpos = GameplayTheater.Instance.PiecesSpawnPosition.transform.position;
			Vector3 endpos = targetCell.transform.position;

			var xCurve = UIViewManager.Instance.CurrentAspectRatio >= 1.0f ? Database.Curves.easeInBack : Database.Curves.easeOutBack;
			var yCurve = UIViewManager.Instance.CurrentAspectRatio >= 1.0f ? Database.Curves.linear : Database.Curves.easeIn;
			float t1 = yCurve.Evaluate(f);
			float x = Mathf.LerpUnclamped(startpos.x, endpos.x, t1);

			float t2 = xCurve.Evaluate(f);
			float y = Mathf.LerpUnclamped(startpos.y, endpos.y, t2);

			piece.transform.position = new Vector3(x, y, -3f);
		});

		var pos = piece.transform.localPosition;

		yield return FiberAnimation.Animate(0f, Database.Pieces.dropEndWobble, t => {
			piece.transform.localScale = FiberAnimation.LerpNoClamp(Vector3.one, new Vector3(1.4f, 0.7f, 0.987f), t);
			piece.transform.localPosition = FiberAnimation.LerpNoClamp(pos, pos + Vector3.down * 10f, t);
		}, false);
	}
	
	/// <summary>
	/// index runs in step with i, so each cell's grid coordinate comes from its position in
	/// boardCells.
	/// </summary>
	public void UpdateBoardCellParameters() {
		int index = 0;
		for (int i = 0; i < boardCells.Count; i++) {
			
			Hex cell = boardCells[i];
			cell.cellMesh.borderSize = cellBorderSize;
			
			Coord c = HexGridUtils.GetCoordFromIndex(numX, index);
			// Gives a three-colour pattern; for x=1 and y=2 the index is (2 + 1*2) % 3 = 1, and
			// for x=0 and y=2 it is 2.
			int colorIndex = (c.y + (c.x % 2) * 2) % 3;
			cell.cellMesh.Color = cellColors[colorIndex];
			cell.cellMesh.Alpha = 1f;
			
			cell.cellMesh.GetComponent<Renderer>().sharedMaterial = borderMaterials[colorIndex];
			
			cell.cellMesh.MarkAsChanged();
			
			index++;
		}
	}
	
	// tutorial
	
	public bool IsTutorialStep(TutorialStep step, TutorialDismissType dismissType) {
		return gameBoardTutorial.IsTutorialStep(step, dismissType);
	}
	
	public bool IsLastTutorialStep() {
		return gameBoardTutorial.IsLastTutorialStep();
	}
	
	public bool IsCurrentTutorialStep(TutorialDismissType? dismissType = null) {
		return gameBoardTutorial.IsCurrentTutorialStep(dismissType);
	}
	
	public void ApplyTutorialStep() {
		gameBoardTutorial.ApplyTutorialStep();
	}
	
	public bool HasTutorial() {
		return gameBoardTutorial.HasTutorial();
	}
	
	/// <summary>
	/// Also advances the session timer, so it is meant to run once per frame; subtracting
	/// Time.deltaTime counts down to the next expression.
	/// </summary>
	public void UpdateRandomAnimation() {
		levelSession.UpdateTimer();
		
		
		if (timeForNextRandomAnimation <= 0) {
			// The integer overload of Random.Range excludes the upper bound, so the gap is 4 to 7
			// whole seconds.
			timeForNextRandomAnimation = UnityEngine.Random.Range(4,8);
			Hex cell = FindRandomCellWithUntrappedLarva();
			if (cell != null) {
				cell.piece.PlayRandomExpression();
			}
		} else {
			timeForNextRandomAnimation -= Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Delegates to the tutorial helper, like the other tutorial methods above.
	/// </summary>
	public void RefreshTutorialStep() {
		gameBoardTutorial.RefreshTutorialStep();
	}
	
	// dragging
	
	bool FindChainCandidateFromCell(Hex cell, List<Hex> chain) {
		
		// A depth-first search collects up to three connected Normal or TimeBomb cells that are
		// not under a coffee, ignoring colour. Cells are not taken back out on a dead end, so the
		// result is a connected group of three rather than a strict path. Because the count check
		// comes first, the search stops expanding as soon as three cells are collected.
		if (chain.Count >= 3) {
			return true;
		}
		
		if (cell.piece == null || IsSlugAtPiece(cell.piece)) {
			return false;
		}
		
		if (chain.Contains(cell)) {
			return false;
		}
		
		if (cell.piece.Type == PieceType.Normal || cell.piece.Type == PieceType.TimeBomb) {
			chain.Add(cell);
			foreach (Hex n in cell.GetActiveNeighboors()) {
				if (FindChainCandidateFromCell(n, chain)) {
					break;
				}
			}
		} else {
			return false;
		}
		
		return chain.Count >= 3;
	}
	
	/// <summary>
	/// When no chain is possible, every eligible cell is tried as a start. One found group is
	/// chosen with equal weight, and its second and third cells are painted in the first cell's
	/// colour. Returns false only when no group of three eligible connected cells exists, which
	/// ResolveTurn treats as having no moves left.
	/// </summary>
	bool EnsurePossibleChains() {
		
		if (AnyChainsPossible()) {
			return true;
		}
		
		Lottery<List<Hex>> chainCandidates = new Lottery<List<Hex>>();
		
		for (int i = 0; i < boardCells.Count; i++) {
			
			Hex cell = boardCells[i];
			
			if (cell.piece == null || ((cell.piece.Type != PieceType.Normal && cell.piece.Type != PieceType.TimeBomb) || IsSlugAtPiece(cell.piece))) {
				continue;
			}
			
			List<Hex> chain = new List<Hex>();
			if (FindChainCandidateFromCell(cell, chain)) {
				chainCandidates.Add(1, chain);
			}
		}
		
		if (chainCandidates.Count > 0) {
			List<Hex> chain = chainCandidates.PickRandomItem();
			
			for (int i = 1; i < 3; i++) {
				chain[i].piece.PieceColor = chain[0].piece.PieceColor;
			}
			return true;
		}
		
		return false;
		
	}
	
	/// <summary>
	/// True while a turn, booster or cascade coroutine is still running on resolveFiber.
	/// </summary>
	public bool IsResolving { get { return !resolveFiber.IsTerminated; } }
	
	public bool IsTouching { get { return isTouching; } }
	
	public void CancelResolving() {
		resolveFiber.Terminate();
	}
	
	/// <summary>
	/// Monsters are registered here because they never sit in cell.piece. Normal pieces that spawn
	/// after the win join the celebration at once.
	/// </summary>
	public void OnSpawnPiece(Piece piece) {
		if (piece.Type == PieceType.JumperMonster) {
			allJumperMonsters.Add(piece as JumperMonsterPiece);
		}
		else if (piece.Type == PieceType.Coffee) {
			allCoffees.Add(piece as Coffee);
		}
		else if (piece.Type == PieceType.StompMonster) {
			allDestroyerMonsters.Add(piece as DestroyerMonster);
		}
		else if (piece.Type == PieceType.Normal && AfterWin) {
			piece.PlayWinExpression(false);
		}
	}
	
	public void OnDespawnPiece(Piece piece) {
		if (piece.Type == PieceType.JumperMonster) {
			allJumperMonsters.Remove(piece as JumperMonsterPiece);
		}
		else if (piece.Type == PieceType.Coffee) {
			 allCoffees.Remove(piece as Coffee);
		}
		else if (piece.Type == PieceType.StompMonster) {
			allDestroyerMonsters.Remove(piece as DestroyerMonster);
		}
	}
	
	/// <summary>
	/// Thin wrappers around the spawner so the rest of the board never reaches
	/// GameBoardPieceSpawner directly.
	/// </summary>
	public Piece SpawnPieceAt(Vector3 pos, PieceType type, PieceColor color, Direction dir = Direction.Up, bool hideElementsAtSpawn = false) {
		return gameBoardPieceSpawner.SpawnPieceAt(pos, type, color, dir, hideElementsAtSpawn);
	}
	
	Piece SpawnPiece(PieceType type, PieceColor color = PieceColor.Red, bool hideElementsAtSpawn = false) {
		return gameBoardPieceSpawner.SpawnPiece(type, color, hideElementsAtSpawn);
	}
	
	Piece SpawnPieceAt(Hex cell, PieceType type, PieceColor color = PieceColor.Red, Direction dir = Direction.Up, bool hideElementsAtSpawn = false) {
		return gameBoardPieceSpawner.SpawnPieceAt(cell, type, color, dir, hideElementsAtSpawn);
	}
	
	public void DespawnPiece(Piece p) {
		gameBoardPieceSpawner.DespawnPiece(p);
	}
	
	/// <summary>
	/// Monster types are looked up through the tracked lists, because they are not stored in cells,
	/// and count only when active and on an enabled cell. Every other type is found by scanning
	/// enabled cells with HasPieceOfType.
	/// </summary>
	public List<Hex> GetCellsWithPieceType(PieceType pieceType) {
		List<Hex> cells = new List<Hex>();
		switch (pieceType) {
			case PieceType.StompMonster:
				for (int i = 0; i < allDestroyerMonsters.Count; i++) {
					var d = allDestroyerMonsters[i];
					if (d.isActiveAndEnabled && d.CurrentCell != null && !d.CurrentCell.Disabled) {
						cells.Add(d.CurrentCell);
					}
				}
				break;
			case PieceType.Coffee:
				for (int i = 0; i < allCoffees.Count; i++) {
					var c = allCoffees[i];
					if (c.isActiveAndEnabled && c.CurrentCell != null && !c.CurrentCell.Disabled) {
						cells.Add(c.CurrentCell);
					}
				}
				break;
			case PieceType.JumperMonster:
				for (int i = 0; i < allJumperMonsters.Count; i++) {
					var c = allJumperMonsters[i];
					if (c.isActiveAndEnabled && c.CurrentCell != null && !c.CurrentCell.Disabled) {
						cells.Add(c.CurrentCell);
					}
				}
				break;
			default:
				for (int i = 0; i < boardCells.Count; i++) {
					var boardCell = boardCells[i];
					if (!boardCell.Disabled && boardCell.HasPieceOfType(pieceType)) {
						cells.Add(boardCell);
					}
				}
				break;
		}
		return cells;
	}

	// board scopes
	
	void OnPress(bool pressed) {
		// Press and release are both ignored while resolving or outside the Playing state. A press
		// starts a fresh chain by running OnDrag once at the touch point; a release either
		// resolves the chain or unwinds its selection.
		if (IsResolving) {
			return;
		}
		
		if (levelSession.State != LevelSession.SessionState.Playing) {
			return;
		}
		isTouching = pressed;
		if (pressed) {
			ResetDragVisualization();
			draggedCellChain.Clear();
			gameBoardTutorial.OnPress(true);
			OnDrag(Vector2.zero);
		} else {
			
			if (OnChainRelease != null)
			OnChainRelease();
			
			// During a ConnectAll tutorial step with a scripted chain, only that exact chain
			// resolves; any other release falls through to the unwinding below.
			if (IsCurrentTutorialStep(TutorialDismissType.ConnectAll) && gameBoardTutorial.TutorialChainCount() != 0) {
				if (gameBoardTutorial.TutorialChainFulfilled(draggedCellChain)) {
					ResolveDraggedChain();
					return;
				}
			} else {
				
				// A single-cell chain counts as a tap and lets the piece run its own press action.
				if (draggedCellChain.Count == 1 && draggedCellChain[0].piece != null && !draggedCellChain[0].Disabled) {
					draggedCellChain[0].piece.DoActionOnPressed();
				}
				
				// Three cells resolve, or two when one of them is a ColorDestroyer; e.g.
				// ColorDestroyer plus one Normal resolves, while two Normals do not.
				if (draggedCellChain.Count >= 3 || (ChainContainsQueenBee(draggedCellChain) && draggedCellChain.Count >= 2) ) {
					ResolveDraggedChain();
					return;
				}
			}
			
			// A chain too short to resolve is unwound: every piece is told it left the chain and
			// is deselected.
			for (int i = 0; i < draggedCellChain.Count; i++) {
				Hex c = draggedCellChain[i];
				c.piece.OnRemovedFromChain();
				c.piece.Selected = false;
			}
			gameBoardTutorial.OnPress(false);
			ClearDragChain();
			ResetDragVisualization();
		}
	}

	/// <summary>
	/// Checks for a ColorDestroyer piece anywhere in the chain; used to allow two-cell chains.
	/// </summary>
	bool ChainContainsQueenBee(List<Hex> chain) {

		for (int i = 0; i < chain.Count; i++) {
			var hex = chain[i];
			if (hex.piece != null && hex.piece.Type == PieceType.ColorDestroyer) {
				return true; 
			}
		}

		return false;
	}
	
	/// <summary>
	/// Rejects empty, masked or non-draggable cells before any compatibility check.
	/// </summary>
	bool IsValidNextCell(Hex n) {
		if (n == null) {
			return false;
		}
		
		if (n.Masked) {
			return false;
		}
		
		if (n.piece == null) {
			return false;
		}
		
		if (!n.piece.IsDraggable) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Type and colour rules pass when either direction accepts, so the check is symmetric for
	/// them. A ColorDestroyer followed by a Muffin is rejected only in that order.
	/// </summary>
	bool ArePiecesDragCompatible(Piece a, Piece b) {
		if (!a.IsDraggable || !b.IsDraggable) {
			return false;
		}
		
		if (a.Type == PieceType.ColorDestroyer && b.Type == PieceType.Muffin) {
			return false;
		}
		
		if (!Database.Pieces.AreTypesDragCompatible(a.Type, b.Type) && !Database.Pieces.AreTypesDragCompatible(b.Type, a.Type)) {
			return false;
		}
		
		if (!a.CompatibleWithColor(b.PieceColor) && !b.CompatibleWithColor(a.PieceColor)) {
			return false;
		}
		

		return true;
	}
	
	/// <summary>
	/// Adds the cell-level rule that a trapped muffin cannot join a chain, then defers to the piece
	/// rules.
	/// </summary>
	public bool AreCellsDragCompatible(Hex a, Hex b) {
		if (a == null || b == null) {
			return false;
		}
		
		if (a.piece == null || b.piece == null) {
			return false;
		}
		
		if (a.piece is Muffin && a.Trapped) {
			return false;
		}
		
		if (b.piece is Muffin && b.Trapped) {
			return false;
		}
		
		return ArePiecesDragCompatible(a.piece, b.piece);
	}
	
	/// <summary>
	/// Counts the chain neighbour, cell, neighbour as possible once a cell has two drag-compatible
	/// neighbours. Each neighbour is checked only against the centre cell.
	/// </summary>
	bool AnyChainsPossible() {
		for (int i = 0; i < boardCells.Count; i++) {
			Hex cellToTest = boardCells[i];
			if (cellToTest.piece == null) {
				continue;
			}
			
			int numCompatibleNeighboors = 0;
			for (int di = 0; di < (int)Direction.COUNT; di++) {
				Hex neighboor = cellToTest.GetNeighboor((Direction)di);
				if (AreCellsDragCompatible(neighboor, cellToTest)) {
					numCompatibleNeighboors++;
					if (numCompatibleNeighboors >= 2) {
						return true;
					}
				}
			}
		}
		return false;
	}
	
	bool isTouching = false;
	
	/// <summary>
	/// The search radius is given in cells, so the default covers 3.5 cell sizes around the touch
	/// point.
	/// </summary>
	Hex GetHexAtScreenPos(Vector2 screenPos, PieceColor colorFilter = PieceColor.Unknown, float radius = 3.5f) {
		Vector3 wp = UIViewManager.Instance.GetCamera().ScreenToWorldPoint(screenPos);
		return GetClosest(wp, CELL_SIZE * radius, colorFilter);
	}
	
	/// <summary>
	/// True when the last UI raycast hit the booster message's dark background.
	/// </summary>
	bool PointedToBlackness() {
		if (UICamera.lastHit.transform != null && UICamera.lastHit.transform.gameObject == gameView.boosterMessageBlackBackground) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// When a colour filter is given, empty cells and pieces that reject the colour are skipped,
	/// while pieces of Unknown colour pass. The nearest remaining cell within radius wins, and null
	/// is returned when none is that close.
	/// </summary>
	public Hex GetClosest(Vector2 wp, float radius, PieceColor pieceColor) {
		Hex closest = null;
		float closestDistance = 9999f;
		
		for (int i = 0; i < boardCells.Count; i++) {
			Hex boardCell = boardCells[i];
			if (pieceColor != PieceColor.Unknown && boardCell.piece == null) {
				continue;
			}
			
			if (boardCell.piece != null && pieceColor != PieceColor.Unknown && boardCell.piece.PieceColor != PieceColor.Unknown && !boardCell.piece.CompatibleWithColor(pieceColor)) {
				continue;
			}
			
			float dist = ((Vector2)boardCell.transform.position - wp).magnitude;
			if (dist < radius) {
				if (dist < closestDistance) {
					closestDistance = dist;
					closest = boardCell;
				}
			}
		}
		
		return closest;
	}
	
	/// <summary>
	/// Adds the cell under the finger to the chain, or backtracks when the finger returns to a
	/// recent cell, then refreshes the trail, the hit previews and the listeners.
	/// </summary>
	void OnDrag(Vector2 delta) {
		if (IsResolving) {
			return;
		}
		
		// Filtering the lookup by the chain colour makes the finger snap to the nearest compatible
		// cell when it passes over a piece of another colour.
		PieceColor currentColor = GetColorFromChain(draggedCellChain);
		
		Hex n = GetHexAtScreenPos(UICamera.currentTouch.pos, currentColor);
		if (!IsValidNextCell(n)) {
			return;
		}
		
		//Muffins can't start a chain
		if (draggedCellChain.Count == 0 && n.piece.Type == PieceType.Muffin) {
			return;
		}
		
		Hex cur = null;
		if (draggedCellChain.Count > 0) {
			cur = draggedCellChain[draggedCellChain.Count - 1];
			if (n == cur) {
				return;
			}
			
			if (!ArePiecesDragCompatible(cur.piece, n.piece)) {
				return;
			}
		}
		
		int indexOfTouchedCell = draggedCellChain.IndexOf(n);
		if (indexOfTouchedCell >= 0) {
			if (indexOfTouchedCell < draggedCellChain.Count - 1) {
				// Backtracking only reaches the last three cells: pieces are popped while the
				// touched cell is not the tip and Count minus its index is below 4. With five
				// cells, touching index 2 pops two cells, while touching index 1 removes nothing.
				while (indexOfTouchedCell < draggedCellChain.Count - 1 && draggedCellChain.Count - indexOfTouchedCell < 4) {
					Hex c = draggedCellChain[draggedCellChain.Count - 1];
					c.Selected = false;
					c.ShowBusyBeeForming = false;
					draggedCellChain.RemoveAt(draggedCellChain.Count - 1);
					c.piece.OnRemovedFromChain();
				}
			}
			
		} else {
			if (cur != null) {
				// A new cell must be a neighbour of the current tip; re-touching cells already in
				// the chain never adds them twice.
				var activeNeighbours = new List<Hex>(cur.GetNeighboors());
				if (!activeNeighbours.Contains(n)) {
					return;
				}
			}
			
			draggedCellChain.Add(n);
			n.piece.OnAddedToChain(draggedCellChain);
			
			Hex lastCell = draggedCellChain[draggedCellChain.Count - 1];
			lastCell.Selected = true;
			// Flags the cell whose chain position will earn a power piece, using the rule in
			// WillChainIndexFormABusyBee.
			if (!level.disablePowers)
				lastCell.ShowBusyBeeForming = WillChainIndexFormABusyBee(draggedCellChain.Count - 1);
		}
		
		RebuildTrailFromChain();
		
		// Hit states are cleared before the preview is recomputed, so cells dropped from the chain
		// stop showing damage.
		ResetDragVisualization();
		CalculateAllHitsFromChain(draggedCellChain, true);
		for (int i = 0; i < boardCells.Count; i++) {
			Hex hex = boardCells[i];
			hex.PreviewHitState();
		}
		
		if (OnChainModified != null)
		OnChainModified(draggedCellChain, larvasLeftForFreePowerBee);
	}

	/// <summary>
	/// Sums the points already stored in the hit states, so it is meaningful only after hit states
	/// are calculated.
	/// </summary>
	public int CalculatePointsFromChain(List<Hex> chain) {
		int sum = 0;

		for (int i = 0; i < chain.Count; i++) {
			sum += chain[i].hitState.points;
		}
		
		return sum;
	}

	/// <summary>
	/// Deselects every cell and piece, not just the chain members, then empties the chain and the
	/// trail.
	/// </summary>
	public void ClearDragChain() {
		for (int i = 0; i < boardCells.Count; i++) {
			Hex cell = boardCells[i];
			cell.Selected = false;
			if (cell.piece != null) {
				cell.piece.Selected = false;
			}
		}
		draggedCellChain.Clear();
		selectionTrail.Clear();
	}
	
	void ResetDragVisualization() {
		for (int i = 0; i < boardCells.Count; i++) {
			Hex cell = boardCells[i];
			cell.ResetHitState();
			cell.PreviewHitState();
		}
	}
	
	public void ClearSelection() {
		ClearDragChain();
		ResetDragVisualization();
	}
	
	/// <summary>
	/// The implicit bool test on the piece uses Unity's object check, so destroyed pieces are
	/// skipped along with null ones.
	/// </summary>
	List<Piece> GetSpecialBeesInChain(List<Hex> chain) {
		List<Piece> specialBeesInChain = new List<Piece>();
		for (int i = 0; i < chain.Count; i++) {
			var boardCell = chain[i];
			if (boardCell.piece) {
				if (boardCell.piece.Type == PieceType.PowerPiece || boardCell.piece.Type == PieceType.BombRadiusDestroyer || boardCell.piece.Type == PieceType.ColorDestroyer) {
					specialBeesInChain.Add(boardCell.piece);
				}
			}
		}
		return specialBeesInChain;
	}
	
	/// <summary>
	/// Only power pieces on untrapped cells count.
	/// </summary>
	int GetActivePowerPiecesCountInChain(List<Hex> chain) {
		int numPowerBeesInChain = 0;
		for (int i = 0; i < chain.Count; i++) {
			var boardCell = chain[i];
			if (boardCell.piece != null && !boardCell.Trapped) {
				if (boardCell.piece.Type == PieceType.PowerPiece) {
					numPowerBeesInChain++;
				}
			}
		}
		return numPowerBeesInChain;
	}
	
	void Update() {
	}
	
	/// <summary>
	/// Power pieces form at 1-based chain positions 6, 10, 14 and so on. Index 5 becomes 6 and is
	/// true; index 9 becomes 10 and (10-6)%4 is 0, true; index 7 becomes 8 and is false, so a chain
	/// of 10 earns two.
	/// </summary>
	bool WillChainIndexFormABusyBee(int i) {
		i++;
		if (i == 6) {
			return true;
		}
		
		if (i > 6 && (i - 6) % 4 == 0) {
			return true;
		}
		
		return false;
	}

	void RebuildTrailFromChain() {
		selectionTrail.Clear();
		for (int i = 0; i < draggedCellChain.Count; i++) {
			Hex boardCell = draggedCellChain[i];
			selectionTrail.AddPoint(boardCell.transform.position);
		}
	}
	
	/// <summary>
	/// The turn fiber gets a copy of the chain, so clearing the live list right after does not
	/// affect the turn.
	/// </summary>
	void ResolveDraggedChain() {
		ResetDragVisualization();
		
		gameBoardTutorial.OnResolveDraggedChain();
		
		Database.Sounds.endChain.Play();
		resolveFiber.Start(ResolveTurn(new List<Hex>(draggedCellChain)));
		
		ClearDragChain();
	}

	/// <summary>
	/// Adds to the turn total and emits a Score event carrying the same amount.
	/// </summary>
	void GivePoints(int points) {
		TurnPoints += points;

		gameEventManager.Emit(GameEventType.Score, null, points);
	}

	/// <summary>
	/// Shows the turn total at the last chain cell. After the win, during the aftermath, or with no
	/// recorded position, the label appears at the board position instead. The last-cell info is
	/// reset only when points were shown, but TurnPoints is zeroed in every case.
	/// </summary>
	void SpawnTurnPoints() {
		if (TurnPoints > 0) {
			
			Vector3 worldPosition = (!AfterWin && !aftermath.IsInAfterMath && lastPieceInChainPosition.HasValue) ? lastPieceInChainPosition.Value : transform.position;
			
			EffectManager.Instance.SpawnDriftingLabel(worldPosition + Vector3.back * 5f, gameObject.layer, TurnPoints, lastPieceInChainColor, lastPieceInChainType);
			
			lastPieceInChainPosition = null;
			lastPieceInChainType = PieceType.Unknown;
			lastPieceInChainColor = PieceColor.Unknown;
		}
		TurnPoints = 0;
	}
	
	/// <summary>
	/// With 60% probability (value above 0.4) the direction is approximated from the cell's local
	/// position vector relative to the board origin; otherwise it is Up.
	/// </summary>
	Direction GetDirectionTowardsMiddle(Hex cell) {
		if (UnityEngine.Random.value > 0.4f) {
			var pos = (Vector2)cell.transform.localPosition;
			return DirectionExtension.ApproximateFromDirVector(pos);
		}
		else return Direction.Up;
	}

	public bool IsSelectingCellToBomb { get; set; }

	/// <summary>
	/// Polls once per frame until the flag is cleared or a click lands on an enabled, unmasked cell
	/// within half a cell size. The loop also keeps running while a tutorial step is current. The
	/// cell is added only if the flag is still set, so clearing it from outside cancels the
	/// selection, and all cells are unmasked afterwards.
	/// </summary>
	public IEnumerator WaitForSelectingCellToBomb(List<Hex> selection) {
		Hex hex = null;
		
		IsSelectingCellToBomb = true;
		
		while (IsSelectingCellToBomb || IsCurrentTutorialStep()) {
			yield return null;
			if (!Input.GetMouseButtonDown(0)) {
				continue;
			}
			
			hex = GetHexAtScreenPos(Input.mousePosition, PieceColor.Unknown, 0.5f);
			if (hex != null && !hex.Disabled && !hex.Masked) {
				break;
			}
		}
		
		if (IsSelectingCellToBomb) {
			selection.Add(hex);
		}
		
		IsSelectingCellToBomb = false;
		
		for (int i = 0; i < boardCells.Count; i++) {
			Hex boardCell = boardCells[i];
			boardCell.Masked = false;
			boardCell.GrassEnabled = true;
		}
	}

	public bool IsDecidingForExtraMoves { get; set; }

	/// <summary>
	/// Each click reports true and ends the wait when it lands on the dark background; any other
	/// click reports false and keeps waiting. Clearing the flag from outside also ends the wait.
	/// </summary>
	public IEnumerator WaitForUserAcceptance(Action<bool> callback) {
		
		IsDecidingForExtraMoves = true;
		
		while (IsDecidingForExtraMoves || IsCurrentTutorialStep()) {
			yield return null;
			if (!Input.GetMouseButtonDown(0)) {
				continue;
			}

			if (PointedToBlackness()) {
				callback(true);
			} 
			else {
				callback(false);
				continue;
			}

			break;
		}

		IsDecidingForExtraMoves = false;
	}
	
	/// <summary>
	/// A temporary BombRadiusDestroyer is shown at the cell and animated out. The cell and its
	/// active neighbours then get cascade hits, and the resolve runs with an empty chain. With an
	/// empty chain CalculateAllHitsFromChain adds nothing, so these hits stand, and usedBooster
	/// skips the lava, factory, conveyor and crack steps.
	/// </summary>
	public IEnumerator DetonateBomberBee(Hex hex) {
		Piece piece = SpawnPiece(PieceType.BombRadiusDestroyer, PieceColor.Unknown, hideElementsAtSpawn: false);
		piece.transform.position = hex.transform.position;
		yield return piece.AnimateRemoval();
		DespawnPiece(piece);
		
		for (int i = 0; i < boardCells.Count; i++) {
			Hex boardCell = boardCells[i];
			boardCell.ResetHitState();
		}
		
		List<Hex> cells = new List<Hex>(hex.GetActiveNeighboors());
		cells.Add(hex);
		
		for (int i = 0; i < cells.Count; i++) {
			Hex c = cells[i];
			c.CalculateHitState(new HitInfo() { cause = HitCause.Cascade });
		}
		
		yield return ResolveAfterInteraction(new List<Hex>(), false, true);
	}
	
	/// <summary>
	/// Replaces a random untrapped Normal piece with a ColorDestroyer after the optional callback,
	/// or after one frame without it; does nothing when no such piece exists.
	/// </summary>
	public IEnumerator ActivateColorDestroyer(Func<Hex, IEnumerator> callback = null) {
		Hex cell = FindRandomCellWithUntrappedLarva();
		if (cell != null) {
			if (callback != null) {
				yield return callback(cell);
			} else {
				yield return null;
			}
			DespawnPiece(cell.piece);
			cell.piece = null;
			SpawnPieceAt(cell, PieceType.ColorDestroyer);
		}
	}
	
	/// <summary>
	/// Sets the same cascade hit pattern as DetonateBomberBee but leaves resolving to the caller.
	/// </summary>
	public void RadiusRemoval(Hex hex) {
		for (int i = 0; i < boardCells.Count; i++) {
			Hex boardCell = boardCells[i];
			boardCell.ResetHitState();
		}
		
		List<Hex> cells = new List<Hex>(hex.GetActiveNeighboors());
		cells.Add(hex);
		
		for (int i = 0; i < cells.Count; i++) {
			Hex c = cells[i];
			c.CalculateHitState(new HitInfo() { cause = HitCause.Cascade });
		}
	}
	
	/// <summary>
	/// Each bee keeps the colour of the piece it replaces. A missing target skips that bee, so
	/// fewer than numBees may appear.
	/// </summary>
	public IEnumerator ActivatePowerPiecesBooster(int numBees, Func<Hex, IEnumerator> callback) {
		for (int i = 0; i < numBees; i++) {
			Hex cell = FindRandomCellWithUntrappedLarva();
			if (cell == null) {
				continue;
			}
			PieceColor color = cell.piece.PieceColor;
			yield return callback(cell);
			DespawnPiece(cell.piece);
			cell.piece = null;
			SpawnPieceAt(cell, PieceType.PowerPiece, color);
		}
	}
	
	/// <summary>
	/// The first colour met in the scan becomes the colour to replace and the second distinct
	/// colour becomes the new one. Scanning red, red, blue turns every red Normal, Frozen, TimeBomb
	/// and power piece blue. With fewer than two colours it reports false and changes nothing.
	/// </summary>
	public IEnumerator ActivatePiecePainter(Func<Hex, PieceColor, IEnumerator> callback, Action<bool> wasBoosterUsed) {
		
		Dictionary<PieceColor, List<Hex>> colorDict = new Dictionary<PieceColor, List<Hex>>();
		List<Hex> cellsToReplace = null;
		
		PieceColor colorToUse = PieceColor.Unknown;
		for (int i = 0; i < boardCells.Count; i++) {
			Hex boardCell = boardCells[i];
			if (boardCell.piece != null) {
				if (boardCell.piece.Type == PieceType.Normal ||
					boardCell.piece.Type == PieceType.FrozenPiece ||
					boardCell.piece.Type == PieceType.TimeBomb ||
					boardCell.piece.Type == PieceType.PowerPiece) {
					
					if (!colorDict.ContainsKey(boardCell.piece.PieceColor)) {
						colorDict[boardCell.piece.PieceColor] = new List<Hex>();
						if (cellsToReplace == null) {
							// Keeps a reference to the dictionary's list, so red cells found later
							// in the scan are also replaced.
							cellsToReplace = colorDict[boardCell.piece.PieceColor];
						} else if (colorToUse == PieceColor.Unknown) {
							colorToUse = boardCell.piece.PieceColor;
						}
					}
					
					colorDict[boardCell.piece.PieceColor].Add(boardCell);
				}
			}
		}
		
		if (colorToUse == PieceColor.Unknown) {
			wasBoosterUsed(false);
			yield break;
		}
		
		yield return FiberHelper.Wait(0.1f);
		
		for (int i = 0; i < cellsToReplace.Count; i++) {
			Hex cell = cellsToReplace[i];
			cell.piece.PlaySelectedExpression();
		}
		
		wasBoosterUsed(true);
		
		for (int i = 0; i < cellsToReplace.Count; i++) {
			Hex cell = cellsToReplace[i];
			yield return callback(cell, colorToUse);
			cell.piece.PieceColor = colorToUse;
			cell.piece.Selected = false;
		}
	}
	
	/// <summary>
	/// Makes every power piece rotatable after its callback; reports false when the board has none.
	/// </summary>
	public IEnumerator ActivateRotatorBee(Func<Hex, IEnumerator> callback, Action<bool> wasBoosterUsed) {
		
		List<Hex> cellsToManipulate = new List<Hex>();
		for (int i = 0; i < boardCells.Count; i++) {
			Hex boardCell = boardCells[i];
			if (boardCell.piece != null) {
				if (boardCell.piece.Type == PieceType.PowerPiece) {
					cellsToManipulate.Add(boardCell);
				}
			}
		}
		
		if (cellsToManipulate.Count == 0) {
			wasBoosterUsed(false);
			yield break;
		}
		
		yield return FiberHelper.Wait(0.1f);
		
		for (int i = 0; i < cellsToManipulate.Count; i++) {
			Hex cell = cellsToManipulate[i];
			cell.piece.Selected = true;
		}
		
		wasBoosterUsed(true);
		
		for (int i = 0; i < cellsToManipulate.Count; i++) {
			Hex cell = cellsToManipulate[i];
			yield return callback(cell);
			((PowerPiece)cell.piece).CanBeRotated = true;
			cell.piece.Selected = false;
		}
	}
	
	/// <summary>
	/// Works out how many power pieces a chain earned, spawns them at the earning chain cells and
	/// animates their flyout. Each new piece is recorded in beeDictionary against a random
	/// untrapped Normal piece, which AttachPowerbees later replaces once drops have settled. With
	/// no chain, numBees pieces spawn off-screen with random facing.
	/// </summary>
	IEnumerator CreateNewPowerPieces(List<Hex> draggedChain, Dictionary<PowerPiece, Piece> beeDictionary, bool clearDictionary = false, int numBees = 1) {
		if (clearDictionary) {
			beeDictionary.Clear();
		}
		
		int createNumPowerBees = 0;
		List<int> powerBeeIndices = new List<int>();
		if (draggedChain != null) {
			
			if (!level.disablePowers) {
				for (int i = 0; i < draggedChain.Count; i++) {
					if (WillChainIndexFormABusyBee(i)) {
						powerBeeIndices.Add(i);
						createNumPowerBees += 1;
						draggedChain[i].ShowBusyBeeForming = false;
					}
				}
			}
		}
		else {
			createNumPowerBees = numBees;
		}
		
		if (createNumPowerBees == 0 && !level.disablePowers) {
			// A turn that earns nothing feeds the free counter; from 12, chains of 5, 4 and 3
			// leave 7, 3 and 0, so the third turn grants one.
			larvasLeftForFreePowerBee -= draggedChain.Count;
			if (larvasLeftForFreePowerBee <= 0) {
				createNumPowerBees = 1;
				larvasLeftForFreePowerBee = 12;
			}
		}
		
		List<IEnumerator> deferredAnimations = new List<IEnumerator>();
		List<PowerPiece> newPowerBeePieces = new List<PowerPiece>();
		
		for (int createBeeIndex = 0; createBeeIndex < createNumPowerBees; createBeeIndex++) {
			
			Direction dir = Direction.Up;
			if (draggedChain != null) {
				Hex tipOfDragChain = draggedChain[draggedChain.Count - 1];
				Hex secondToLast = draggedChain[draggedChain.Count - 2];
				// Faces the new piece along the last step of the drag, from the second-to-last
				// cell to the tip.
				dir = secondToLast.GetDirectionFromNeighboor(tipOfDragChain);
			}
			else {
				dir = (Direction)UnityEngine.Random.Range(0, (int)Direction.COUNT);
			}
			dir = dir.EnsureUpright();
			
			Hex cell;
			if (IsCurrentTutorialStep() && gameBoardTutorial.GetSpawnBeeIndex() >= 0) {
				cell = boardCells[gameBoardTutorial.GetSpawnBeeIndex()];
				dir = Direction.UpRight;
			} else {
				// Pieces already chosen as targets are excluded, so two new power pieces never
				// replace the same piece.
				cell = FindRandomCellWithUntrappedLarva(new List<Piece>(beeDictionary.Values));
			}
			
			if (cell == null) {
				continue;
			}
			
			PieceColor pieceColor = cell.piece.PieceColor;
			
			Piece newPower = null;
			if (draggedChain != null) {
				// Each earned piece appears at the chain position that earned it; the free one,
				// which has no such position, appears at the tip.
				int tipIndex = createBeeIndex < powerBeeIndices.Count ? powerBeeIndices[createBeeIndex] : draggedChain.Count - 1;
				
				newPower = SpawnPieceAt(draggedChain[tipIndex].transform.localPosition, PieceType.PowerPiece, pieceColor, dir);
				
				if (newPower != null) {
					float beeFlyoutPivot = (UIViewManager.Instance.CurrentOrientation == LayoutOrientation.Portrait)
						? gameView.busyBeeFlyoutPivotPortrait.position.y
							: gameView.busyBeeFlyoutPivotLandscape.position.x;
					deferredAnimations.Add(((PowerPiece)newPower).AnimateFlyout(createBeeIndex, beeFlyoutPivot));
					
					EffectManager.Instance.SpawnBlast(newPower.transform.position, gameObject.layer);
					
					newPower.direction = dir;
				}
			}
			else {
				newPower = SpawnPieceAt(Vector3.up * 500f, PieceType.PowerPiece, pieceColor, dir);
			}
			
			if (newPower == null) {
				continue;
			}
			
			beeDictionary[(PowerPiece)newPower] = cell.piece;
			newPowerBeePieces.Add((PowerPiece)newPower);
		}
		
		if (deferredAnimations.Count > 0) {
			Database.Sounds.powerFoodCreate.Play();
			yield return FiberHelper.RunParallel(deferredAnimations.ToArray());
			Database.Sounds.powerFoodStored.Play();
		}
	}
	
	/// <summary>
	/// Generic version for boosters: maps each new piece to a random untrapped Normal piece for
	/// AttachBees, spawning it off-screen.
	/// </summary>
	public void CreateNewPieces(PieceType type, Dictionary<Piece, Piece> pieceDictionary, bool clearDictionary = false, int numPieces = 1) {
		if (clearDictionary) {
			pieceDictionary.Clear();
		}
		
		for (int createIndex = 0; createIndex < numPieces; createIndex++) {
			Hex cell = FindRandomCellWithUntrappedLarva(new List<Piece>(pieceDictionary.Values));
			if (cell == null) {
				continue;
			}
			PieceColor pieceColor = cell.piece.PieceColor;
			
			Piece newPiece = SpawnPieceAt(Vector3.up * 500f, type, pieceColor);
			
			if (newPiece != null) {
				pieceDictionary[newPiece] = cell.piece;
			}
		}
	}
	
	/// <summary>
	/// One player turn: the move is used first, counters reset and every piece gets PreMove before
	/// anything is hit. Bombs tick on a Unity coroutine one second later. After the resolve, webs
	/// and goo spread only if play continues, and the game ends with NoMovesAvailable if no chain
	/// can be made even after recolouring.
	/// </summary>
	IEnumerator ResolveTurn(List<Hex> draggedChain) {
		
		levelSession.UseMove();
		
		turnState = new TurnState();
		
		for (int i = 0; i < boardCells.Count; i++) {
			Hex cell = boardCells[i];
			if (cell.piece != null) {
				cell.piece.PreMove();
			}
		}
		
		StartCoroutine(TickBombs());

		yield return ResolveAfterInteraction(draggedChain);

		if (levelSession.State == LevelSession.SessionState.Playing && !levelSession.HasReachedGoal) {
			yield return SpreadRandomWeb();
			yield return SpreadRandomGoo();
		}
		
		if (!EnsurePossibleChains()) {
			levelSession.SetState(LevelSession.SessionState.NoMovesAvailable);
			gameEventManager.Emit(GameEventType.OutOfMoves);
			gameEventManager.Emit(GameEventType.GameOver, LevelSession.SessionState.NoMovesAvailable, levelData.levelProxy.HumanNumber);
		}
		
		ApplyTutorialStep();
	}

	/// <summary>
	/// Picks one of five messages; the caller's Random.Range(0,5) yields 0 through 4, so each
	/// message can appear.
	/// </summary>
	void PlayPunchlineText(int index) {
		string msg = string.Empty;
		if (index == 0) {
			msg = "Getting fat!";
		}
		else if (index == 1) {
			msg = "Delightful!";
		}
		else if (index == 2) {
			msg = "Nutritious!";
		}
		else if (index == 3) {
			msg = "Real diet!";
		}
		else {
			msg = "Delicious!";
		}
		
		EffectManager.Instance.SpawnAwesomeMessage(Vector3.back * 10f, gameObject.layer, msg);
		gameEventManager.Emit(GameEventType.AwesomeMessage);
	}
	
	/// <summary>
	/// Resolves the hit pieces, scores them and handles presents and punchlines. It then creates
	/// power pieces and runs lava and factories, alternates drops with drop-piece pickups, attaches
	/// new power pieces, runs the conveyor and spreads cracks. It finishes by flattening depth and
	/// checking for bomb game over or a win. Idle counting is off for the whole run.
	/// </summary>
	public IEnumerator ResolveAfterInteraction(List<Hex> draggedChain, bool resetHitStates = true, bool usedBooster = false) {

		countIdle = false;
		
		yield return ResolvePieces(draggedChain, true, resetHitStates);

		SpawnTurnPoints();
		
		gameEventManager.Emit(GameEventType.ChainResolved, draggedChain);
		
		if (turnState.numPowerPiecesCascadedThisTurn >= 2)
			WantPunchline(turnState.numPowerPiecesCascadedThisTurn - 1);
		
		if (turnState.NumPieceTypeRemoved(PieceType.Present) > 0) {
			
			if (!VelviNia.Foundation.ManagerRepository.Get<PresentsManager>().HasSeenExplanation) {
				VelviNia.Foundation.ManagerRepository.Get<PresentsManager>().HasSeenExplanation = true;
				
				var view = UIViewManager.Instance.ShowView<GotPresentsView>(L.Get("You got a Present!"));
				// The present view needs input, so it is enabled for the view and disabled again
				// only if it was disabled before.
				bool inputWasDisabled = UICamera.InputDisabled;
				if (inputWasDisabled) {
					UICamera.EnableInput();
				}
				yield return view.WaitForClose();
				if (inputWasDisabled) {
					UICamera.DisableInput();
				}
			}
			
			Database.Sounds.collectPresent.Play();
			EffectManager.Instance.SpawnPresentMessage(Vector3.back * 10f, gameObject.layer, L.Get("Present Collected!"), L.Get("Get more for bonus boosters"));
			// A collected present replaces any punchline this turn.
			turnState.punchlineDegree = 0;
		}
		
		// Punchlines never play on levels with tutorial steps.
		if (turnState.punchlineDegree > 0 && level.tutorialSteps.Count == 0) {
			PlayPunchlineText(UnityEngine.Random.Range(0,5));
			turnState.punchlineDegree = 0;
		}
		
		Dictionary<PowerPiece, Piece> newPowerBees = new Dictionary<PowerPiece, Piece>();

		yield return CreateNewPowerPieces(draggedChain, newPowerBees);

		if (!usedBooster && !levelSession.HasReachedGoal) {
			yield return HandleLavaPools();
			yield return HandleFactories();
		}
		
		// The first drop settles pieces straight down before drop pieces are collected, then side
		// drops fill the remaining gaps.
		yield return PerformDropPieceRoutine(withDropWithoutSides: true);
		
		yield return CollectDropPieces();
		yield return PerformDropPieceRoutine(withDropWithoutSides: false);

		// Attaching after the drops lets each new power piece fly to wherever its target piece
		// ended up.
		yield return AttachPowerbees(newPowerBees);

		if (!usedBooster && !levelSession.HasReachedGoal) {
			yield return conveyorModule.ResolveAfterInteraction();
		}

		yield return CollectDropPieces();
		yield return PerformDropPieceRoutine(withDropWithoutSides: true);
		yield return CollectDropPieces();

		if (!usedBooster && !levelSession.HasReachedGoal) {
			yield return SpreadRandomCracks();
		}

		for (int i = 0; i < boardCells.Count; i++) {
			var cell = boardCells[i];
			if (cell.Disabled || cell.piece == null) {
				continue;
			}
			// Every piece on an enabled cell is put back to z 0 after drop animations and flyouts
			// moved it in depth.
			cell.piece.transform.localPosition = new Vector3(cell.piece.transform.localPosition.x, cell.piece.transform.localPosition.y, 0);
		}

		SendSpecificAchievementEvents();
		
		gameEventManager.Emit(GameEventType.BoardUpdated, this);
		
		if (!levelSession.HasReachedGoal) {
			if (AnyTimeBombsTimedOut()) {
				levelSession.SetState(LevelSession.SessionState.BombsTimedOut);
				gameEventManager.Emit(GameEventType.GameOver, LevelSession.SessionState.BombsTimedOut);
			}
		}
		else {
			AfterWin = true;
		}
		
		countIdle = true;
		currentIdleTime = 0;

	}
	
	/// <summary>
	/// ClearImpossibleBoard fires when this turn removed at least as many pieces as there are
	/// enabled cells.
	/// </summary>
	public void SendSpecificAchievementEvents() {
		if (turnState.NumPieceTypeRemoved(PieceType.TimeBomb) > 0) {
			gameEventManager.Emit(GameEventType.TimeBombsDestroyed, null, turnState.NumPieceTypeRemoved(PieceType.TimeBomb));
		}
		if (turnState.NumPieceTypeRemoved(PieceType.PowerPiece) > 0) {
			gameEventManager.Emit(GameEventType.SpecialBeesCreated, null, turnState.NumPieceTypeRemoved(PieceType.PowerPiece));
		}
		if (turnState.NumPieceTypeRemoved(PieceType.FrozenPiece) > 0) {
			gameEventManager.Emit(GameEventType.JarsOpened, null, turnState.NumPieceTypeRemoved(PieceType.FrozenPiece));
		}
		if (turnState.NumPieceTypeRemoved(PieceType.DropPiece) > 0) {
			gameEventManager.Emit(GameEventType.FlowersCollected, null, turnState.NumPieceTypeRemoved(PieceType.DropPiece));
		}
		if (turnState.TotalPiecesRemoved() > 0) {
			gameEventManager.Emit(GameEventType.L1_FoodRemoved, null, turnState.TotalPiecesRemoved());
		}
		
		int numCellsInPlay = 0;
		for (int i = 0; i < boardCells.Count; ++i) {
			Hex cell = boardCells[i];
			if (!cell.Disabled) {
				++numCellsInPlay;
			}
		}
		
		if (turnState.TotalPiecesRemoved() >= numCellsInPlay) {
			gameEventManager.Emit(GameEventType.ClearImpossibleBoard);
		}
	}

	/// <summary>
	/// Every StompMonsterObstacle counts down. Those reaching exactly 0 fade out together, and are
	/// then cleared from their cells and despawned.
	/// </summary>
	IEnumerator HandleLavaPools() {
		List<KetchupStain> safeLavaPools = new List<KetchupStain>();
		List<IEnumerator> cracksToHealAnim = new List<IEnumerator>();
		List<KetchupStain> cracksToHeal = new List<KetchupStain>();
		
		for (int i = 0; i < boardCells.Count; i++) {
			Hex cell = boardCells[i];
			if (cell.piece != null && cell.piece.Type == PieceType.StompMonsterObstacle) {
				safeLavaPools.Add((KetchupStain)cell.piece);
			}
		}

		for (int i = 0; i < safeLavaPools.Count; i++) {
			KetchupStain lavaPool = safeLavaPools[i];
			lavaPool.CountDownLife();

			if (lavaPool.TurnsLeftToLive == 0) {
				cracksToHealAnim.Add(lavaPool.AnimateFadeOut());
				cracksToHeal.Add(lavaPool);
			}
		}

		yield return FiberHelper.RunParallel(cracksToHealAnim.ToArray());

		for (int i = 0; i < cracksToHeal.Count; i++) {
			KetchupStain lavaPool = cracksToHeal[i];
			Hex lavaPoolCell = FindCellWithPiece(lavaPool);
			lavaPoolCell.piece = null;
			DespawnPiece(lavaPool);
		}

		yield return null;
	}

	/// <summary>
	/// Each fridge may pick a type to spawn. Normal, TimeBomb, Present and PowerPiece get a random
	/// session colour and other types keep Red. Obstacles start with one hit left. The pieces
	/// appear at the fridge at z -5, and after a 0.5 s pause all travel animations run together.
	/// </summary>
	IEnumerator HandleFactories() {
		List<IEnumerator> deferedList = new List<IEnumerator>();
		
		List<Hex> fridgeCells = GetCellsWithPieceType(PieceType.Fridge);
		for (int i = 0; i < fridgeCells.Count; i++) {
			var fridgeCell = fridgeCells[i];
			var fridge = (Fridge)fridgeCell.piece;
			var typeToSpawn = fridge.GetPieceToSpawn(fridgeCell, this);
			if (typeToSpawn == PieceType.None) {
				continue;
			}
			PieceColor color = PieceColor.Red;
			switch (typeToSpawn)
			{
				case PieceType.Normal:
				case PieceType.TimeBomb:
				case PieceType.Present:
				case PieceType.PowerPiece:
					color = levelSession.GetRandomColor();
					break;
			}
			
			var newPiece = SpawnPieceAt(fridgeCell.transform.localPosition, typeToSpawn, color, hideElementsAtSpawn: true);
			newPiece.transform.localPosition = newPiece.transform.localPosition.WithZ(-5);
			
			if (typeToSpawn == PieceType.Obstacle) {
				Obstacle o = (Obstacle)newPiece;
				o.HitsLeft = 1;
				o.UpdateSprite();
			}
			
			deferedList.Add(fridge.AnimatePieceTravel(newPiece));
		}

		if (deferedList.Count > 0) {
			yield return FiberHelper.RunSerial(
				FiberHelper.Wait(0.5f), 
				FiberHelper.RunParallel(deferedList.ToArray())
			);
		}
	}
	
	/// <summary>
	/// Resets every time bomb on the board to the level's bombTime.
	/// </summary>
	public void ResetBombTimers() {
		var bombs = GetCellsWithPieceType(PieceType.TimeBomb);
		for (int i = 0; i < bombs.Count; i++) {
			var bombCell = bombs[i];
			TimeBomb bomb = bombCell.piece as TimeBomb;
			bomb.TurnsLeft = level.bombTime;
		}
	}
	
	/// <summary>
	/// True when any bomb has 0 or fewer turns left.
	/// </summary>
	bool AnyTimeBombsTimedOut() {
		var bombs = GetCellsWithPieceType(PieceType.TimeBomb);
		for (int i = 0; i < bombs.Count; i++) {
			var bombCell = bombs[i];
			TimeBomb bomb = bombCell.piece as TimeBomb;
			if (bomb.TurnsLeft <= 0) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Waits one second of real time as a Unity coroutine, outside the fibers, then takes one turn
	/// off every bomb and plays a single tick.
	/// </summary>
	IEnumerator TickBombs() {
		yield return new WaitForSeconds(1f);
		List<Hex> cells = GetCellsWithPieceType(PieceType.TimeBomb);
		if (cells == null || cells.Count == 0)
			yield break;
			
		for (int i = 0; i < cells.Count; i++) {
			var bombCell = cells[i];
			TimeBomb bomb = bombCell.piece as TimeBomb;
			bomb.TurnsLeft--;
		}
		Database.Sounds.timeBombTick.Play();
	}
	
	IEnumerator ResolveGameOverByBombs() {
		List<IEnumerator> deferredAnimations = new List<IEnumerator>();
		for (int i = 0; i < boardCells.Count; i++) {
			Hex boardCell = boardCells[i];
			if (boardCell.piece != null) {
				deferredAnimations.Add(boardCell.piece.AnimateRemoval());
			}
		}
		yield return FiberHelper.RunParallel(deferredAnimations.ToArray());
		yield return FiberHelper.Wait(1f);
	}

	/// <summary>
	/// Returns the colour of the first coloured piece in the chain, or Unknown for an empty or
	/// colourless chain.
	/// </summary>
	public PieceColor GetColorFromChain(List<Hex> chain) {
		for (int i = 0; i < chain.Count; i++) {
			var cell = chain[i];
			if (cell.piece == null) {
				continue;
			}
			if (!cell.piece.Type.HasColor()) {
				continue;
			}
			if (cell.piece.PieceColor != PieceColor.Unknown) {
				return cell.piece.PieceColor;
			}
		}
		return PieceColor.Unknown;
	}
	
	/// <summary>
	/// Drag damage is computed before splash damage. Only real, non-preview chains of 10 or more
	/// ask for a punchline.
	/// </summary>
	void CalculateAllHitsFromChain(List<Hex> chain, bool previewOnly) {
		var specialPieces = GetSpecialBeesInChain(chain);
		var chainColor = GetColorFromChain(chain);
		var numTraps = CalculateNumberOfTrapCells(chain);
		
		CalculateDragDamage(chain, specialPieces, chainColor, numTraps, previewOnly);
		CalculateSplashDamage(chain, previewOnly);
		
		if (!previewOnly && chain.Count >= 10) {
			WantPunchline(1);
		}
	}
	
	int CalculateNumberOfTrapCells(List<Hex> chain) {
		
		int numTraps = 0;
		foreach (Hex hex in chain) {
			if (hex != null && hex.Trapped) {
				numTraps++;
			}
		}
		return numTraps;
	}
	
	/// <summary>
	/// timing advances only for cells that keep their place. A piece that can move to the chain end
	/// is timed with the end, and the last cell carries the special pieces as its cascade. For four
	/// cells where index 1 can move, timings come out 0, 3, 1, 2.
	/// </summary>
	void CalculateDragDamage(List<Hex> chain, List<Piece> powerPieces, PieceColor dragColor, int numTrapped, bool previewOnly) {
		
		int timing = 0;
		for (int i = 0; i < chain.Count; i++) {
			Hex boardCell = chain[i];
			var hitInfo = new HitInfo {
				cause = HitCause.DragChain,
				dragChainColor = dragColor,
				dragChainIndex = i,
				timing = timing,
				powerbeeMultiplier = 0,
				preview = previewOnly,
				dragChainLength = chain.Count,
				dragChainTrappedLength = numTrapped,
				powerPiecesInChain = powerPieces.Count
			};

			if (i == chain.Count - 1 && powerPieces.Count > 0) {
				// is cascade master in chain sequence
				hitInfo.cascadingPieces = powerPieces;
			} else if (boardCell.piece.CanBeMovedToChainEnd) {
				hitInfo.cascadingPieces = new List<Piece>();
				hitInfo.timing = chain.Count - 1;
			} else {
				timing++;
			}
			boardCell.CalculateHitState(hitInfo);
		}
	}
	
	/// <summary>
	/// Every active neighbour of each chain cell gets a splash hit timed by that cell's chain
	/// index. Chain cells that neighbour each other receive splash too, and Hex.CalculateHitState
	/// decides how repeated hits combine.
	/// </summary>
	void CalculateSplashDamage(List<Hex> chain, bool previewOnly) {
		for (int i = 0; i < chain.Count; i++) {
			Hex boardCell = chain[i];
			
			IEnumerable<Hex> activeNeighbours = boardCell.GetActiveNeighboors();
			foreach (Hex n in activeNeighbours) {
				n.CalculateHitState(new HitInfo {
					cause = HitCause.SplashDamage,
					timing = i,
					preview = previewOnly,
				});
			}
		}
	}
	
	/// <summary>
	/// Each cell is hit as a one-cell cascade, staggered by its list position and flagged when the
	/// aftermath is running.
	/// </summary>
	void CalculateAllHitsFromPowerBees(List<Hex> chain) {
		for (int i = 0; i < chain.Count; i++) {
			Hex boardCell = chain[i];
			boardCell.CalculateHitState(new HitInfo {
				cause = HitCause.Cascade,
				dragChainIndex = 0,
				powerbeeMultiplier = 0,
				timing = i,
				dragChainLength = 1,
				dragChainTrappedLength = 0,
				afterMath = aftermath.IsInAfterMath,
			});
		}
	}
	
	/// <summary>
	/// In group mode the real chain hits are computed, and untrapped special pieces slide one after
	/// another to the last cell (0.1 s each, 10 units nearer the camera). Otherwise every listed
	/// cell gets a cascade hit. All cells whose hit state needs resolving then clear in parallel,
	/// each delayed by its own timing.
	/// </summary>
	public IEnumerator ResolvePieces(List<Hex> chain, bool activatePowersAsGroup, bool resetHitStates = true) {
		// Resets the pop-sound counter so pitch climbs from the base value again for this resolve.
		numCellCleared = 0;
		
		if (activatePowersAsGroup) {
			int busyBeesCount = GetActivePowerPiecesCountInChain(chain);
			if (busyBeesCount > 1) {
				gameEventManager.Emit(GameEventType.BusyBeeCascadedFive);
			}

			CalculateAllHitsFromChain(chain, false);

			List<Piece> powerBees = GetSpecialBeesInChain(chain);
			
			// move untrapped special pieces to the last cell in the chain.
			for (int i=0; i<powerBees.Count; i++) {
				Piece powerBee = powerBees[i];
				Hex at = chain[chain.Count - 1];
				Hex beeHex = FindCellWithPiece(powerBee);
				if (beeHex.Trapped) {
					continue;
				}
				if (Vector3.Distance(powerBee.transform.localPosition, at.transform.localPosition) > 0.1f) {
					yield return FiberAnimation.MoveLocalTransform(powerBee.transform, powerBee.transform.localPosition, at.transform.localPosition + Vector3.back * 10, null, 0.1f);
				}
			}
		}
		else {
			CalculateAllHitsFromPowerBees(chain);
		}
		
		// The last cell's colour, type and position drive the points label that SpawnTurnPoints
		// shows.
		var lastCellInChain = chain.Count > 0 ? chain.Last() : null;
		lastPieceInChainColor = (lastCellInChain != null && lastCellInChain.piece != null) ? lastCellInChain.piece.PieceColor : PieceColor.Unknown;
		lastPieceInChainType = (lastCellInChain != null && lastCellInChain.piece != null) ? lastCellInChain.piece.Type : PieceType.Unknown;
		if (lastCellInChain != null) lastPieceInChainPosition = lastCellInChain.transform.position;

		List<IEnumerator> deferredAnimations = new List<IEnumerator>();
		for (int i = 0; i < boardCells.Count; i++) {
			Hex boardCell = boardCells[i];
			if (!boardCell.hitState.NeedResolving) {
				continue;
			}
			
			TryToEmitBusyBeeHitBusyBee(boardCell, activatePowersAsGroup);
			deferredAnimations.Add(ResolveClearingCell(boardCell, awardPoints: true));
		}

		yield return FiberHelper.RunParallel(deferredAnimations.ToArray());

		if (resetHitStates) {
			for (int i = 0; i < boardCells.Count; i++) {
				boardCells[i].ResetHitState();
			}
		}
	}
	
	void TryToEmitBusyBeeHitBusyBee(Hex boardCell, bool activatePowersAsGroup) {
		if (boardCell.hitState.cause == HitCause.Cascade && boardCell.piece != null && boardCell.piece.Type == PieceType.PowerPiece) {
			if (activatePowersAsGroup) {
				gameEventManager.Emit(GameEventType.BusyBeeCascadedWithabusyBee);
			}
		}
	}
	
	/// <summary>
	/// Finds the piece's cell and checks whether any tracked coffee sits on it.
	/// </summary>
	public bool IsSlugAtPiece(Piece p) {
		var cell = FindCellWithPiece(p);
		return IsSlugAtCell(cell);
	}
	
	public bool IsSlugAtCell(Hex cell) {
		foreach (Coffee c in allCoffees) {
			if (c.CurrentCell == cell) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Waits timing times 0.05 s (timing 4 waits 0.2 s) and plays a pop that rises 0.05 in pitch
	/// per drag-chain cell. Monsters on the cell are handled before scoring, so their 1000-point
	/// bonuses land in the same payout. Honey runs alongside a 0.4 s wait, so each cell takes at
	/// least that long after its delay.
	/// </summary>
	IEnumerator ResolveClearingCell(Hex cell, bool awardPoints = true) {
		const float delayModifier = 0.05f;

		yield return FiberHelper.Wait(cell.hitState.timing*delayModifier);
		
		// get animations from the pieces.
		if (cell.hitState.hasBeenHit && cell.piece != null && !IsSlugAtPiece(cell.piece)) {
			cell.piece.AnimateHitState();
		}
		
		if (cell.hitState.cause == HitCause.DragChain) {
			var s = Database.Sounds.foodPop.Play();
			s.pitch = 0.8f + (numCellCleared * 0.05f);
			++numCellCleared;
		}
		
		if (cell.hitState.hasBeenHit && cell.piece != null) {
			TryToRemoveSpider(cell);
			TryToRemoveGolem(cell);

			// A hit piece is removed only if it accepts the hit cause, its cell is not trapped and
			// the hit state asks for clearing; frozen pieces with turns left instead report that
			// they became removable.
			if (cell.piece.CanBeRemoved(cell.hitState.cause) && !cell.Trapped && cell.hitState.shouldBeCleared) {
				
				gameEventManager.Emit(GameEventType.PieceCleared, new ClearedPieceArgs { piece = cell.piece, hitCause = cell.hitState.cause });
				
				turnState.AddRemovedPiece(cell.piece.Type);
				yield return cell.piece.AnimateRemoval();
				DespawnPiece(cell.piece);
				cell.piece = null;
				
			} else if (cell.piece.Type == PieceType.FrozenPiece && ((FillSpot)cell.piece).TurnsLeft > 0) {
				gameEventManager.Emit(GameEventType.EnabledRemovable, cell.piece);
				
			}
		}
		
		// remove a slug
		if ((cell.hitState.hasBeenHit && cell.piece != null) || cell.hitState.removeTrap) {
			TryToRemoveSlug(cell);
		}
		
		if (cell.hitState.points > 0 && awardPoints) {
			GivePoints(cell.hitState.points);
		}
		
		TryToRemoveTrapFromCell(cell);

		yield return FiberHelper.RunParallel(
			HandleHoney(cell),
			FiberHelper.Wait(0.4f));
	}
	
	/// <summary>
	/// Walks a copy because despawning can shrink allJumperMonsters. A hit monster escapes to a
	/// free cell if one exists, with landing animations only when exactly one web obstacle remains.
	/// Otherwise it is removed for 1000 points on a pooled fiber.
	/// </summary>
	void TryToRemoveSpider(Hex cell) {
		
		List<JumperMonsterPiece> spiders = new List<JumperMonsterPiece>(allJumperMonsters);
		foreach (JumperMonsterPiece s in spiders) {
			if (s.CurrentCell != cell) {
				continue;
			}
			
			turnState.anyWebRemovedThisTurn = true;
			
			Hex jumpCell = s.FindCellForEscape(boardCells, allJumperMonsters);
			if (jumpCell != null) {
				s.JumpTo(jumpCell, wasHit: true, playLandingAnimations: GetCellsWithPieceType(PieceType.JumperMonsterObstacle).Count == 1, startTime: cell.hitState.timing*0.05f);
			}
			else {
				gameEventManager.Emit(GameEventType.PieceCleared, new ClearedPieceArgs { piece = s, hitCause = s.CurrentCell.hitState.cause });
				gameEventManager.Emit(GameEventType.RemoveSpider, s);
				cell.hitState.points += 1000;
				FiberCtrl.Pool.Run(SpiderRemoval(s));
			}
		}
	}
	
	IEnumerator SpiderRemoval(JumperMonsterPiece jumperMonsterPiece) {
		yield return jumperMonsterPiece.AnimateRemoval();
		DespawnPiece(jumperMonsterPiece);
	}
	
	/// <summary>
	/// Only cascade hits remove a destroyer monster, adding 1000 points; drag and splash hits leave
	/// it in place. The loop walks a copy of the list so that any removal during despawning does
	/// not disturb it.
	/// </summary>
	void TryToRemoveGolem(Hex cell) {
		
		List<DestroyerMonster> golemList = new List<DestroyerMonster>(allDestroyerMonsters);
		
		foreach (DestroyerMonster d in golemList) {
			if (d.CurrentCell != cell) {
				continue;
			}
			if (d.CurrentCell == cell && cell.hitState.cause == HitCause.Cascade) {
				d.AnimateHitState();
				gameEventManager.Emit(GameEventType.PieceCleared, new ClearedPieceArgs { piece = d, hitCause = d.CurrentCell.hitState.cause });
				gameEventManager.Emit(GameEventType.RemoveGolem, d);
				cell.hitState.points += 1000;
				DespawnPiece(d);
			}
		}
	}
	
	/// <summary>
	/// A hit coffee escapes when it can, with landing animations when exactly one active cell is
	/// trapped, or is removed for 1000 points. Either way the hit cell ends up trapped;
	/// TryToRemoveTrapFromCell, called next by ResolveClearingCell, clears it only when removeTrap
	/// is set.
	/// </summary>
	void TryToRemoveSlug(Hex cell) {
		
		List<Coffee> slugs = new List<Coffee>(allCoffees);
		foreach (Coffee s in slugs) {
			
			if (s.CurrentCell != cell) {
				continue;
			} else {
				turnState.anyIceRemovedThisTurn = true;
				Hex jumpCell = s.FindCellForEscape(boardCells, allCoffees);
				if (jumpCell != null) {
					List<Hex> trappedCells = new List<Hex>();
					foreach (Hex c in boardCells) {
						if (c.gameObject.activeInHierarchy && c.Trapped) {
							trappedCells.Add(c);
						}
					}
					s.JumpTo(jumpCell, true, trappedCells.Count == 1, cell.hitState.timing*0.05f);
				}
				else {
					gameEventManager.Emit(GameEventType.PieceCleared, new ClearedPieceArgs { piece = s, hitCause = s.CurrentCell.hitState.cause });
					gameEventManager.Emit(GameEventType.RemoveSlug, s);
					cell.hitState.points += 1000;
					DespawnPiece(s);
				}
			}
			
			cell.Trapped = true;
		}
	}
	
	/// <summary>
	/// Removing a trap also plays the coffee blast at the cell.
	/// </summary>
	void TryToRemoveTrapFromCell(Hex cell) {
		if (cell.hitState.removeTrap) {
			cell.Trapped = false;
			EffectManager.Instance.SpawnCoffeeBlast(cell.transform.position, gameObject.layer);
		}
	}
	
	/// <summary>
	/// Honey loses one layer when the cell is empty or its piece takes the hit without being
	/// removable. The last layer plays the collect animation, only on RemoveWaffles levels, and
	/// emits HoneyRemoved.
	/// </summary>
	IEnumerator HandleHoney(Hex cell) {
		if (cell.HoneyAmount > 0 && cell.hitState.removeHoney) {
			if (cell.piece == null || (cell.piece.CanBeHit(cell.hitState.cause) && !cell.piece.Removable)) {
				cell.HoneyAmount -= 1;
				EffectManager.Instance.SpawnWaffleBlast(cell.transform.position, gameObject.layer);
				if (cell.HoneyAmount <= 0) {
					yield return StartCollectedAnimation(cell.transform.position, GoalType.RemoveWaffles, CollectedObjectiveAnimationType.Waffle);
					gameEventManager.Emit(GameEventType.HoneyRemoved);
				}
			}
		}
	}
	
	/// <summary>
	/// Only animates when the level's goal matches; waffles fly to the theater pivot and other
	/// goals to the score bar.
	/// </summary>
	IEnumerator StartCollectedAnimation(Vector3 cellPosition, GoalType type, CollectedObjectiveAnimationType animationType) {
		if (levelSession.Level.goalType == type) {
			
			Vector3 posFrom = cellPosition + Vector3.back * 10f;
			Vector3 posTo = type == GoalType.RemoveWaffles ? GameplayTheater.Instance.CollectPivot.position + Vector3.back * 10f : gameView.ActiveScoreBarAnimationPivot.transform.position + Vector3.back * 10f;
			
			yield return collectedObjectiveController.AnimatePieceToPosition(animationType, posFrom, posTo, 0.1f);
		}
	}
	
	/// <summary>
	/// Optional points are shown and awarded after the removal animation, and the piece is
	/// despawned after the extra wait.
	/// </summary>
	IEnumerator RemoveAndDespawn(Piece p, float delay, int points, float overrideWait = 0.5f) {
		yield return FiberHelper.Wait(delay);
		yield return p.AnimateRemoval();
		if (points > 0) {
			EffectManager.Instance.SpawnDriftingLabel(p.transform.position + Vector3.back * 5f, gameObject.layer, points, p.PieceColor, p.Type);
			GivePoints(points);
		}
		yield return FiberHelper.Wait(overrideWait);
		DespawnPiece(p);
	}
	
	/// <summary>
	/// A pickup target has no active neighbour Down, DownLeft or DownRight and is not marked
	/// NoJarCollect.
	/// </summary>
	bool IsDropPiecePickupTarget(Hex boardCell) {
		bool validTarget = boardCell.GetActiveNeighboor(Direction.Down) == null &&
		boardCell.GetActiveNeighboor(Direction.DownLeft) == null &&
		boardCell.GetActiveNeighboor(Direction.DownRight) == null;
		return validTarget && !boardCell.NoJarCollect;
	}
	
	/// <summary>
	/// Collects one untrapped drop piece on a pickup cell for 500 points, then lets pieces fall
	/// straight and rescans. It repeats until a scan finds nothing, so drop pieces that fall onto
	/// pickup cells are collected in the same call.
	/// </summary>
	IEnumerator CollectDropPieces() {
		while (true) {

			bool anyFound = false;

			for (int i = 0; i < boardCells.Count; i++) {
				Hex boardCell = boardCells[i];
				if (boardCell.piece == null || boardCell.piece.Type != PieceType.DropPiece || FindCellWithPiece(boardCell.piece).Trapped) {
					continue;
				}
				
				if (!IsDropPiecePickupTarget(boardCell)) continue;

				Database.Sounds.collectDropPiece.Play();
				EffectManager.Instance.SpawnFlowerExplosion(boardCell.transform.position, gameObject.layer);
				
				int points = 500;
				EffectManager.Instance.SpawnDriftingLabel(boardCell.piece.transform.position + Vector3.back * 5f, gameObject.layer, points);
				GivePoints(points);
				// The piece is scaled to zero while the collect animation flies from its cell.
				boardCell.piece.transform.localScale = Vector3.zero;
				
				Vector3 posFrom = boardCell.transform.position + Vector3.back*10f;
				Vector3 posTo = gameView.ActiveScoreBarAnimationPivot.transform.position + Vector3.back*10f;
				
				yield return collectedObjectiveController.AnimatePieceToPosition(CollectedObjectiveAnimationType.Lasagna, posFrom, posTo, 0f);

				gameEventManager.Emit(GameEventType.PieceCleared, new ClearedPieceArgs { piece = boardCell.piece, hitCause = boardCell.hitState.cause });

				turnState.AddRemovedPiece(PieceType.DropPiece);
				
				yield return boardCell.piece.AnimateRemoval();
				DespawnPiece(boardCell.piece);
				boardCell.piece = null;
				anyFound = true;
				break;
			}

			if (!anyFound) {
				break;
			}

			yield return PerformDropPieceRoutine(withDropWithoutSides: true);
		}
	}

	/// <summary>
	/// Dizzy-escaped coffees become Dizzy and Dizzy ones recover to Normal, without spreading.
	/// Normal ones make spawnWebAmount attempts, and occupiedList stops two coffees targeting one
	/// cell. Each spread starts 0.15 s after the previous.
	/// </summary>
	IEnumerator SpreadRandomGoo() {
		
		List<IEnumerator> deferredList = new List<IEnumerator>();
		List<Hex> occupiedList = new List<Hex>();
		float delay = 0f;
		
		for (int i = 0; i < allCoffees.Count; i++) {
			Coffee slug = allCoffees[i];
			
			if (!slug.gameObject.activeInHierarchy)
				continue;
			
			if (slug.State == Coffee.SpiderState.DizzyEscaped) {
				slug.SetState(Coffee.SpiderState.Dizzy);
			}
			else if (slug.State == Coffee.SpiderState.Dizzy) {
				slug.SetState(Coffee.SpiderState.Normal);
			}
			
			else {
				for (int attempt = 0; attempt < level.spawnWebAmount; attempt++) {
					Hex hexToSpawnWebAt = slug.FindCellToSpread(boardCells, occupiedList);
					
					if (hexToSpawnWebAt == null) {
						continue;
					}
					occupiedList.Add(hexToSpawnWebAt);
					deferredList.Add(SpreadGoo(slug, hexToSpawnWebAt, delay));
					delay += 0.15f;
				}
			}
		}
		
		yield return FiberHelper.RunParallel(deferredList.ToArray());
	}
	
	/// <summary>
	/// Jumps the coffee to the cell and traps it unless it already is, popping the trap sprite in
	/// from half size.
	/// </summary>
	IEnumerator SpreadGoo(Coffee slug, Hex hexToSpawnWebAt, float delay) {
		yield return FiberHelper.Wait(delay);
		yield return slug.AnimateJumpTo(hexToSpawnWebAt, false, false, 0f);
		if (!hexToSpawnWebAt.Trapped) {
			hexToSpawnWebAt.Trapped = true;
			yield return FiberAnimation.ScaleTransform(hexToSpawnWebAt.trappedSprite.transform, Vector3.one*0.5f, Vector3.one, null, 0.15f);
		}
	}
	
	/// <summary>
	/// For each attempt, candidates are web cells with an untrapped Normal neighbour not yet
	/// targeted, plus cells targeted earlier this turn that still have one. A random candidate is
	/// chosen, then a random eligible neighbour of it becomes the new web. Webs can therefore grow
	/// outward from cells taken in the same turn.
	/// </summary>
	IEnumerator SpreadRandomWeb() {
		List<IEnumerator> deferredList = new List<IEnumerator>();
		List<Hex> occupiedList = new List<Hex>();
		float delay = 0f;
		
		for (int i = 0; i < allJumperMonsters.Count; i++) {
			JumperMonsterPiece spider = allJumperMonsters[i];
			
			if (!spider.gameObject.activeInHierarchy)
				continue;
			
			if (spider.State == JumperMonsterPiece.MonsterPieceState.DizzyEscaped) {
				spider.SetState(JumperMonsterPiece.MonsterPieceState.Dizzy);
			}
			else if (spider.State == JumperMonsterPiece.MonsterPieceState.Dizzy) {
				spider.SetState(JumperMonsterPiece.MonsterPieceState.Normal);
			}
			
			else {
			
				for (int attempt = 0; attempt < level.spawnWebAmount; attempt++) {
					Lottery<Hex> hexes = new Lottery<Hex>();
					
					for (int cellIndex = 0; cellIndex < boardCells.Count; cellIndex++) {
						Hex spiderWebCell = boardCells[cellIndex];
						if (spiderWebCell.piece == null || spiderWebCell.piece.Type != PieceType.JumperMonsterObstacle) {
							continue;
						}
						var neighbours = spiderWebCell.GetActiveNeighboors();
						foreach (Hex n in neighbours) {
							if (n.piece == null || n.piece.Type != PieceType.Normal || n.Trapped || occupiedList.Contains(n)) {
								continue;
							}
							
							hexes.Add(1, spiderWebCell);
							break;
						}
					}
					
					for (int occupiedIndex = 0; occupiedIndex < occupiedList.Count; occupiedIndex++) {
						Hex occupiedCell = occupiedList[occupiedIndex];
						if (occupiedCell.piece == null) {
							continue;
						}
						var occupiedNbours = occupiedCell.GetActiveNeighboors();
						foreach (Hex n in occupiedNbours) {
							if (n.piece != null && n.piece.Type == PieceType.Normal && !n.Trapped && !occupiedList.Contains(n)) {
								hexes.Add(1, occupiedCell);
								break;
							}
						}
					}
					
					if (hexes.Count > 0) {
						Hex webIncubator = hexes.PickRandomItem();
						
						Lottery<Hex> neighbourLottery = new Lottery<Hex>();
						var neighbours = webIncubator.GetActiveNeighboors();
						foreach (Hex n in neighbours) {
							if (n != null && n.piece != null && n.piece.Type == PieceType.Normal && !n.Trapped && !occupiedList.Contains(n)) {
								neighbourLottery.Add(1, n);
							}
						}
						
						Hex hexToSpawnWebAt = neighbourLottery.PickRandomItem();
						if (hexToSpawnWebAt == null) {
							continue;
						}
						
						occupiedList.Add(hexToSpawnWebAt);
						deferredList.Add(SpreadWeb(spider, hexToSpawnWebAt, delay));
						delay += 0.15f;
						continue;
					}
				}
			}
		}
		
		yield return FiberHelper.RunParallel(deferredList.ToArray());
	}
	
	/// <summary>
	/// The piece is detached from the cell before waiting, so the cell reads as empty while the
	/// jump plays. The old piece is despawned without points and a web obstacle grows in its place.
	/// </summary>
	IEnumerator SpreadWeb(JumperMonsterPiece spider, Hex hexToSpawnWebAt, float delay) {
		var pickedPiece = hexToSpawnWebAt.piece;
		hexToSpawnWebAt.piece = null;
		
		yield return FiberHelper.Wait(delay);
		yield return spider.AnimateJumpTo(hexToSpawnWebAt, false, false, 0f);
		gameEventManager.Emit(GameEventType.SpreadWebToCell, this);
		yield return RemoveAndDespawn(pickedPiece, 0f, 0, 0f);
		
		Piece newWeb = SpawnPieceAt(hexToSpawnWebAt, PieceType.JumperMonsterObstacle, hideElementsAtSpawn: false);
		yield return FiberAnimation.ScaleTransform(newWeb.transform, Vector3.zero, Vector3.one, null, 0.15f);
	}

	/// <summary>
	/// For each attempt, a destroyer monster picks its target from its neighbours and their active
	/// neighbours; the lists may repeat cells. If nothing suits, the stain it stands on refreshes
	/// its life, which relies on that cell holding a KetchupStain. Jumps are staggered by 0.2 s.
	/// </summary>
	IEnumerator SpreadRandomCracks() {
		if (allDestroyerMonsters.Count == 0) {
			yield break;
		}
		
		List<IEnumerator> deferredList = new List<IEnumerator>();
		float jumpDelay = 0;
		
		for (int i = 0; i < allDestroyerMonsters.Count; i++) {
			DestroyerMonster golem = allDestroyerMonsters[i];
			
			for (int attempt = 0; attempt < level.spawnWebAmount; attempt++) {
				var neighbours = golem.CurrentCell.GetNeighboors();
				List<Hex> cellOptions = new List<Hex>();
				cellOptions.AddRange(neighbours);
				foreach (Hex h in neighbours) {
					cellOptions.AddRange(h.GetActiveNeighboors());
				}
				
				Hex lavaCell = golem.FindCellToMoveTo(cellOptions, allDestroyerMonsters);
				if (lavaCell != null) {
					golem.JumpDelay = jumpDelay;
					deferredList.Add(SpreadCracks(golem, lavaCell));
					jumpDelay += 0.2f;
				}
				else {
					KetchupStain stain = (KetchupStain)golem.CurrentCell.piece;
					stain.RefreshLife();
				}
			}
		}
		
		yield return FiberHelper.RunParallel(deferredList.ToArray());
	}
	
	/// <summary>
	/// After the jump the screen shakes unless a shake is already running, and the cell takes a
	/// drag-chain hit. Normal and TimeBomb pieces are removed outright; other pieces go through
	/// ResolveClearingCell without points and may survive. A lava pool is spawned only if the cell
	/// ends up empty.
	/// </summary>
	IEnumerator SpreadCracks(DestroyerMonster golem, Hex cellToSpawnLavaPoolAt) {
		var pickedPiece = cellToSpawnLavaPoolAt.piece;
		
		yield return golem.AnimateJumpTo(cellToSpawnLavaPoolAt, golem.JumpDelay);
		
		if (!CameraShaker.isShaking)
			yield return CameraShaker.ShakeDecreasing(0.1f, 5f, 20f, 0f, false);
		
		cellToSpawnLavaPoolAt.CalculateHitState(new HitInfo() { cause = HitCause.DragChain });
		
		if (cellToSpawnLavaPoolAt.piece != null) {
			if (pickedPiece.Type != PieceType.Normal && pickedPiece.Type != PieceType.TimeBomb) {
				yield return ResolveClearingCell(cellToSpawnLavaPoolAt, false);
			}
			else {
				yield return RemoveAndDespawn(pickedPiece, 0f, 0, 0f);
				cellToSpawnLavaPoolAt.piece = null;
			}
		}
		
		if (cellToSpawnLavaPoolAt.piece == null) {
			Piece newLavaPool = SpawnPieceAt(cellToSpawnLavaPoolAt, PieceType.StompMonsterObstacle);
			yield return FiberAnimation.ScaleTransform(newLavaPool.transform, Vector3.zero, Vector3.one, null, 0.15f);
		}
	}
	
	/// <summary>
	/// True when at least one untrapped Normal piece exists.
	/// </summary>
	public bool IsPossibleToPlaceBooster() {
		for (int i = 0; i < boardCells.Count; i++) {
			Hex cell = boardCells[i];
			if (cell.piece != null) {
				if (cell.piece.Type == PieceType.Normal && !cell.Trapped) {
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// A linear scan; returns null for pieces not held by any cell, such as monsters.
	/// </summary>
	public Hex FindCellWithPiece(Piece p) {
		for (int i = 0; i < boardCells.Count; i++) {
			Hex cell = boardCells[i];
			if (cell != null) {
				if (cell.piece == p) {
					return cell;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Every untrapped Normal piece not in the ignore list has equal weight; callers treat a null
	/// result as no candidate.
	/// </summary>
	public Hex FindRandomCellWithUntrappedLarva(List<Piece> ignoreList = null) {

		Lottery<Hex> lottery = new Lottery<Hex>();
		for (int i = 0; i < boardCells.Count; i++) {
			Hex cell = boardCells[i];
			if (cell.piece != null && cell.piece.Type == PieceType.Normal) {
				if (cell.Trapped) {
					continue;
				}
				if (ignoreList != null && ignoreList.Contains(cell.piece)) {
					continue;
				}
				lottery.Add(1, cell);
			}
		}

		return lottery.PickRandomItem();
	}
	
	/// <summary>
	/// Each new power piece flies to the cell that now holds its target piece, 0.1 s after the
	/// previous one, and the target is removed without points 0.5 s later. The cell is handed to
	/// the power piece before the animation runs. Power pieces whose target vanished are despawned.
	/// </summary>
	IEnumerator AttachPowerbees(Dictionary<PowerPiece, Piece> powerBees) {
		float waitTime = 0f;
		List<IEnumerator> animList = new List<IEnumerator>();
		foreach (var kvp in powerBees) {
			PowerPiece powerBee = kvp.Key;
			Hex hex = FindCellWithPiece(kvp.Value);
			if (hex != null) {
				if (!IsCurrentTutorialStep() || gameBoardTutorial.GetSpawnBeeIndex() < 0) {
					powerBee.direction = GetDirectionTowardsMiddle(hex).EnsureUpright();
					powerBee.ResetHitState();
				}
				
				animList.Add(FiberHelper.RunSerial(
					FiberHelper.Wait(waitTime),
					powerBee.AnimateFlyin(hex.transform.position + Vector3.back * 2f),
					RemoveAndDespawn(hex.piece, 0f, 0, 0.5f)));
				waitTime += 0.1f;
				
				hex.piece = powerBee;
			}
			else {
				DespawnPiece(powerBee);
			}
		}
		if (animList.Count > 0) {
			Database.Sounds.powerFoodActivated.Play();
		}
		yield return FiberHelper.RunParallel(animList.ToArray());
	}
	
	/// <summary>
	/// Same as AttachPowerbees for any piece type; only IFlyIn pieces get the flight and the
	/// removal of the replaced piece.
	/// </summary>
	public IEnumerator AttachBees(Dictionary<Piece, Piece> bees) {
		float waitTime = 0f;
		List<IEnumerator> animList = new List<IEnumerator>();
		foreach (var kvp in bees) {
			Piece bee = kvp.Key;
			Hex hex = FindCellWithPiece(kvp.Value);
			if (hex != null) {
				if (!IsCurrentTutorialStep() || gameBoardTutorial.GetSpawnBeeIndex() < 0) {
					bee.direction = GetDirectionTowardsMiddle(hex).EnsureUpright();
					bee.ResetHitState();
				}
				
				if (bee is IFlyIn) {
					IFlyIn flyInBee = (IFlyIn)bee;
					animList.Add(FiberHelper.RunSerial(
						FiberHelper.Wait(waitTime),
						flyInBee.AnimateFlyin(hex.transform.position + Vector3.back * 2f),
						RemoveAndDespawn(hex.piece, 0f, 0, 0.5f)));
				}
				
				waitTime += 0.1f;
				hex.piece = bee;
			}
			else {
				DespawnPiece(bee);
			}
		}
		yield return FiberHelper.RunParallel(animList.ToArray());
	}
	
	/// <summary>
	/// Resolves every cell holding the given type as individual cascades, then scores and refills.
	/// </summary>
	public IEnumerator ResolveRemainingBeesOfType(PieceType type) {
		List<Hex> bees = new List<Hex>();
		foreach (Hex h in boardCells) {
			if (h.piece != null && h.piece.Type == type)
				bees.Add(h);
		}
		
		yield return ResolveAndDrop(bees);
	}
	
	public IEnumerator ResolveRemainingBeesOfTypes(List<PieceType> types) {
		List<Hex> bees = new List<Hex>();
		foreach (Hex h in boardCells) {
			if (h.piece != null && types.Contains(h.piece.Type))
				bees.Add(h);
		}
		
		yield return ResolveAndDrop(bees);
	}
	
	/// <summary>
	/// Skips all work on an empty list; the refill uses only the side-drop pass.
	/// </summary>
	IEnumerator ResolveAndDrop(List<Hex> bees) {
		if (bees.Count > 0) {
			yield return ResolvePieces(bees, activatePowersAsGroup: false);
			SpawnTurnPoints();
			yield return PerformDropPieceRoutine(withDropWithoutSides: false);
		}
	}
	
	public IEnumerator ResolveAfterMath() {
		yield return aftermath.ResolveAfterMath();
	}
	
	/// <summary>
	/// Piece moves are first recorded as travel routes and played afterwards. With
	/// withDropWithoutSides, pieces first settle straight down, with only drop pieces allowed to
	/// slide sideways, and then side drops fill the rest.
	/// </summary>
	IEnumerator PerformDropPieceRoutine(bool withDropWithoutSides) {
		PrepareDropAnimations();
		if (withDropWithoutSides) {
			yield return DropPieces(false);
		}
		yield return DropPieces(true);
		yield return RunDropAnimations();
	}
	
	/// <summary>
	/// Repeats column passes until one moves nothing. dropIteration rises each pass and
	/// DidTravelThisIteration blocks a second move in the same pass, so a piece advances at most
	/// one cell per pass. New Normal pieces may then turn into time bombs.
	/// </summary>
	IEnumerator DropPieces(bool allowSideDrop) {
		bool checkForDrops = true;
		while (checkForDrops) {

			List<Piece> newNormalPieces = new List<Piece>();
			checkForDrops = false;
			
			for (int x = 0; x < numX; x++) {
				bool canCollectJar = CanCollectJar(x);
				
				Hex lastCell = SlidePiecesInColumn(x, allowSideDrop, ref checkForDrops);
				Piece newPiece = SpawnNewPiece(lastCell, canCollectJar, ref checkForDrops);
				
				if (newPiece != null && newPiece.Type == PieceType.Normal) {
					newNormalPieces.Add(newPiece);
				}
			}
			
			ConvertNormalPiecesToPieceType(newNormalPieces, PieceType.TimeBomb, level.maxBombsOnBoard, level.bombSpawnProbabilityPct, level.spawnTimeBombs);
			dropIteration++;
		}

		yield break;
	}

	/// <summary>
	/// True when some drop piece in the column has no drop piece among the cells that
	/// GetRowOfNeighboors returns downward; SpawnNewPiece then spawns no new drop piece there.
	/// </summary>
	bool CanCollectJar(int x) {

		bool canCollect = false;
		for (int y = 0; y < numY; y++) {
			int index = HexGridUtils.GetIndexFromCoord(numX, x, y);
			Hex cell = boardCells[index];
			
			if (!cell.Disabled && cell.HasPieceOfType(PieceType.DropPiece)) {
				
				bool canCollectJar = true;
				var rowOfNeighbours = cell.GetRowOfNeighboors(Direction.Down);
				foreach (Hex n in rowOfNeighbours) {
					if (!n.Disabled && n.HasPieceOfType(PieceType.DropPiece)) {
						canCollectJar = false;
						break;
					}
				}
				if (canCollectJar) {
					canCollect = true;
					break;
				}
			}
		}

		return canCollect;
	}

	/// <summary>
	/// Moves each free piece with gravity one step, straight down first. Only side-drop passes, or
	/// drop pieces in any pass, may move diagonally, with left tried before right. Returns the last
	/// enabled cell scanned, which SpawnNewPiece uses as the column's entry point.
	/// </summary>
	Hex SlidePiecesInColumn(int x, bool allowSideDrop, ref bool checkForDrops) {
		Hex lastCell = null;
		for (int y = 0; y < numY; y++) {
			int index = HexGridUtils.GetIndexFromCoord(numX, x, y);
			Hex cell = boardCells[index];
			
			if (cell.Disabled) {
				continue;
			}
			
			Piece currentPiece = cell.piece;
			
			//try falling without sidedrops
			if (currentPiece != null && currentPiece.HasGravity && !cell.Trapped && !currentPiece.DidTravelThisIteration(dropIteration)) {
				Hex nBelow = cell.GetActiveNeighboor(Direction.Down);
				
				var nBelowRight = cell.GetActiveNeighboor(Direction.DownRight);
				var nBelowLeft = cell.GetActiveNeighboor(Direction.DownLeft);
				
				if (nBelow != null && nBelow.IsEmpty) {
					// In the straight-only pass, an untrapped drop piece diagonally below blocks
					// the straight fall.
					bool blockedRight = !allowSideDrop && nBelowRight != null && nBelowRight.HasPieceOfType(PieceType.DropPiece) && !nBelowRight.Trapped;
					blockedRight = blockedRight || ( !allowSideDrop && nBelowLeft != null && nBelowLeft.HasPieceOfType(PieceType.DropPiece) && !nBelowLeft.Trapped );
					
					if (!blockedRight) {
						// cell immediately below cell is free
						currentPiece.AddTravel(dropIteration, nBelow.transform.localPosition, false);
						nBelow.piece = currentPiece;
						cell.MarkAsEmpty();
						checkForDrops = true;
					}
				}
				else {
					if (allowSideDrop || currentPiece.Type == PieceType.DropPiece) {
						if (nBelowLeft != null && nBelowLeft.piece == null) {
							currentPiece.AddTravel(dropIteration, nBelowLeft.transform.localPosition, false);
							nBelowLeft.piece = currentPiece;
							cell.MarkAsEmpty();
							checkForDrops = true;
							continue;
						}
					}
					
					if (allowSideDrop || currentPiece.Type == PieceType.DropPiece) {
						if (nBelowRight != null && nBelowRight.piece == null) {
							currentPiece.AddTravel(dropIteration, nBelowRight.transform.localPosition, false);
							nBelowRight.piece = currentPiece;
							cell.MarkAsEmpty();
							checkForDrops = true;
						}
					}
				}
			}
			
			lastCell = cell;
		}

		return lastCell;
	}

	/// <summary>
	/// Fills an empty entry cell unless it is marked dontSpawn. A drop piece is spawned only when
	/// the column cannot collect one, the cell allows it and the session wants one this turn. The
	/// new piece starts one cell size above, 7 units lower, at z 2, and its travel is marked as the
	/// first leg.
	/// </summary>
	Piece SpawnNewPiece(Hex lastCell, bool canCollectJar, ref bool checkForDrops) {

		Piece newPiece = null;
		if (lastCell != null && !lastCell.Disabled && lastCell.IsEmpty && !lastCell.dontSpawn) {
			if (!canCollectJar && !lastCell.dontSpawnDrops && levelSession.WantToDropFlowerThisTurn(this)) {
				newPiece = SpawnPiece(PieceType.DropPiece, hideElementsAtSpawn: false);
				levelSession.FlowerDropped();
			} else {
				newPiece = SpawnPiece(PieceType.Normal, PieceColor.Unknown, hideElementsAtSpawn: false);
			}
			
			lastCell.piece = newPiece;
			checkForDrops = true;
			newPiece.transform.localPosition = new Vector3(lastCell.transform.localPosition.x, lastCell.transform.localPosition.y - 7f, 2f) + Vector3.up * CELL_SIZE;
			
			newPiece.AddTravel(dropIteration, lastCell.transform.localPosition, true);
		}

		return newPiece;
	}

	/// <summary>
	/// Each loop step rolls once against the percentage (20 converts when value is 0.2 or less),
	/// stopping at the board cap; with a cap of 3 and 2 on board, at most one converts. A random
	/// remaining piece is swapped for the new type, which copies its position and travel route so
	/// it animates the same way.
	/// </summary>
	List<Piece> ConvertNormalPiecesToPieceType(List<Piece> newNormalPieces, PieceType pieceType, int maxAllowedAmount, int spawnProbability, bool isLevelAllowedToSpawn) {

		List<Piece> changedPieces = new List<Piece>();
		if (!isLevelAllowedToSpawn || maxAllowedAmount <= 0) {
			return changedPieces;
		}
		
		int numOnBoard = GetCellsWithPieceType(pieceType).Count;
		for (int i = 0; i < newNormalPieces.Count; i++) {
			if (numOnBoard >= maxAllowedAmount) {
				break;
			}
			
			float random = UnityEngine.Random.value;
			if (random > spawnProbability*0.01f) {
				continue;
			}
			
			Piece randomPiece = newNormalPieces.GetRandom();
			Hex cell = FindCellWithPiece(randomPiece);
			if (!cell.CanSpawnPiece(pieceType)) {
				continue;
			}

			newNormalPieces.Remove(randomPiece);
			cell.piece = null;
			var newPiece = SpawnPieceAt(cell, pieceType, PieceColor.Unknown);
			newPiece.transform.localPosition = randomPiece.transform.localPosition;
			newPiece.travelRoute.Clear();
			
			for (int ri = 0; ri < randomPiece.travelRoute.Count; ri++) {
				newPiece.AddTravel(randomPiece.travelRoute[ri].time, randomPiece.travelRoute[ri].pos, ri == 0);
			}
			
			changedPieces.Add(newPiece);
			DespawnPiece(randomPiece);
			numOnBoard++;
		}

		return changedPieces;
	}
	
	/// <summary>
	/// Resets the pass counter and every piece's travel route before DropPieces records new ones.
	/// </summary>
	void PrepareDropAnimations() {
		dropIteration = 0;
		for (int i = 0; i < boardCells.Count; i++) {
			if (boardCells[i] == null || boardCells[i].piece == null) {
				continue;
			}

			boardCells[i].piece.travelRoute.Clear();
			boardCells[i].piece.hasBeenDropped = false;
		}
	}
	
	/// <summary>
	/// All recorded travels play together. Afterwards every piece gets the z of the last piece met
	/// in the scan.
	/// </summary>
	IEnumerator RunDropAnimations() {
		
		List<IEnumerator> animations = new List<IEnumerator>();
		float cachedDepth = 0f;
		for (int i = 0; i < boardCells.Count; i++) {
			Hex boardCell = boardCells[i];
			if (boardCell.piece == null) {
				continue;
			}
			cachedDepth = boardCell.piece.transform.localPosition.z;
			
			if (boardCell.piece.travelRoute.Count > 0) {
				animations.Add(boardCell.piece.AnimateDropTravel());
			}
		}

		yield return FiberHelper.RunParallel(animations.ToArray());

		for (int i = 0; i < boardCells.Count; i++) {
			Hex boardCell = boardCells[i];
			if (boardCell.piece != null) {
				boardCell.piece.transform.localPosition = new Vector3(boardCell.piece.transform.localPosition.x, boardCell.piece.transform.localPosition.y, cachedDepth);
			}
		}
	}

	/// <summary>
	/// Pieces that take part start their win expression 0.01 s apart.
	/// </summary>
	public IEnumerator PlayVictoryAnimation() {
		
		float delay = 0f;
		List<IEnumerator> animations = new List<IEnumerator>();

		for (int i = 0; i < boardCells.Count; i++) {
			Hex cell = boardCells[i];

			if (cell == null || cell.piece == null || !cell.piece.IsPartOfVictoryAnimation) {
				continue;
			}

			animations.Add(PieceVictoryAnimation(cell.piece, delay));
			delay += 0.01f;
		}
		
		yield return FiberHelper.RunParallel(animations.ToArray());
	}

	IEnumerator PieceVictoryAnimation(Piece p, float delay) {
		yield return FiberHelper.Wait(delay);
		p.PlayWinExpression(true);
	}
	
	/// <summary>
	/// Spawn mode brings the honey in front at z -3.5 and pops each honey cell; highlight mode
	/// brightens it. Delays are staggered by the build-up step times multiplier. Afterwards spawn
	/// mode returns all honey to the first honey cell's earlier depth.
	/// </summary>
	public IEnumerator PlayHoneyAttentionAnimation(bool isInitiating, float multiplier = 1f) {
		
		float? cachedDepth = null;
		if (isInitiating) {
			// bring all honeys front
			for (int i = 0; i < honeyCells.Count; ++i) {
				Hex cell = honeyCells[i];
				if (cachedDepth == null) {
					cachedDepth = cell.honey.transform.localPosition.z;
				}
				cell.honey.transform.localPosition = new Vector3(cell.honey.transform.localPosition.x, cell.honey.transform.localPosition.y, -3.5f);
			}
		}
		
		float delay = 0f;
		List<IEnumerator> animations = new List<IEnumerator>();
		
		for (int i = 0; i < boardCells.Count; i++) {
			Hex cell = boardCells[i];
			if (cell == null || cell.HoneyAmount == 0) {
				continue;
			}
			
			animations.Add(isInitiating ? HoneySpawnAnimation(cell, delay, multiplier) : HoneyHighlightAnimation(cell, delay, multiplier));
			delay += level.useSlowBuildupAnimations ? gameView.boardBuildupInfo.honeyAnimationSlow*multiplier : gameView.boardBuildupInfo.honeyAnimationNormal*multiplier;
		}
		
		yield return FiberHelper.RunParallel(animations.ToArray());

		// return depth		
		if (isInitiating) {
			for (int i = 0; i < honeyCells.Count; ++i) {
				Hex cell = honeyCells[i];
				if (cachedDepth != null) {
					cell.honey.transform.localPosition = new Vector3(cell.honey.transform.localPosition.x, cell.honey.transform.localPosition.y, (float)cachedDepth);
				}
			}
		}
	}

	IEnumerator HoneySpawnAnimation(Hex h, float delay, float multiplier) {
		yield return FiberHelper.Wait(delay);
		h.ShowHoney();
		// Pops the cell to 1.2 and back, each half lasting 0.1 s times the multiplier.
		yield return FiberAnimation.ScaleTransform(h.transform, h.transform.localScale, new Vector3(1.2f, 1.2f, 1f), null, 0.1f*multiplier);
		yield return FiberAnimation.ScaleTransform(h.transform, new Vector3(1.2f, 1.2f, 1f), Vector3.one, null, 0.1f*multiplier);
	}

	IEnumerator HoneyHighlightAnimation(Hex h, float delay, float multiplier) {
		yield return FiberHelper.Wait(delay);
		Color32 origColour = h.honeySprite.Color;
		// Brightens by 12 of 255 per colour channel and keeps alpha. Each frame lerps from the
		// current colour, so the colour eases toward the target and back.
		Color32 targetColour = h.honeySprite.Color + new Color32(12,12,12,0);
		yield return FiberAnimation.Animate(0.1f*multiplier, null, t => h.honeySprite.Color = Color.Lerp(h.honeySprite.Color, targetColour, t));
		yield return FiberAnimation.Animate(0.1f*multiplier, null, t => h.honeySprite.Color = Color.Lerp(h.honeySprite.Color, origColour, t));
	}

	/// <summary>
	/// Only BusyBeeCreated is handled; it feeds the punchline count for the current turn.
	/// </summary>
	void HandleGameEvent(GameEvent e) {
		switch (e.type) {
			case GameEventType.BusyBeeCreated:
				turnState.numPowerPiecesCascadedThisTurn++;
				break;
		}
	}

	/// <summary>
	/// Keeps the strongest request, so a later weaker one never lowers it.
	/// </summary>
	void WantPunchline(int degree) {
		turnState.punchlineDegree = Mathf.Max(degree, turnState.punchlineDegree);
	}
	
	/// <summary>
	/// Payload of PieceCleared events: the piece and the cause of the hit that cleared it.
	/// </summary>
	public struct ClearedPieceArgs {
		public Piece piece;
		public HitCause hitCause;
	}

	/// <summary>
	/// Recorded by ResolvePieces and used and reset by SpawnTurnPoints.
	/// </summary>
	Vector3? lastPieceInChainPosition = null;
	PieceType lastPieceInChainType = PieceType.Unknown;
	PieceColor lastPieceInChainColor = PieceColor.Unknown;
	
	/// <summary>
	/// Static, so all boards share it; ResolvePieces resets it and each drag-chain pop raises the
	/// next pitch.
	/// </summary>
	static int numCellCleared = 0;
	
	/// <summary>
	/// Pass counter for drop travel, reset by PrepareDropAnimations.
	/// </summary>
	int dropIteration = 0;
	
	//Private references:
	GameEventManager gameEventManager;
	LevelSession levelSession;

	/// <summary>
	/// True only when exactly one piece of the type exists and it meets the point. For a drop
	/// piece, the occupied enabled cells below it must number criticalPoint or fewer; for a frozen
	/// piece, TurnsLeft must be criticalPoint or less. One drop piece with 2 pieces below and a
	/// point of 2 gives true, and other types give false.
	/// </summary>
	public bool CheckIfCriticalPointIsMet(PieceType pieceType, int criticalPoint) {
		var cells = GetCellsWithPieceType(pieceType);
		int countingCellsReachingCriticalPoint = 0;
		switch (pieceType)
		{
			case PieceType.DropPiece:
				for (int i = 0; i < cells.Count; i++) {
					var cell = cells[i];
					var cellsBelow = cell.GetRowOfNeighboors(Direction.Down);
					int countingCellsHavingPieces = 0;
					for (int j = 0; j < cellsBelow.Count; j++) {
						var cellBelow = cellsBelow[j];
						if (cellBelow == null) continue;
						if (cellBelow.piece == null) continue;
						if (cellBelow.piece.Type == PieceType.None) continue;
						if (cellBelow.Disabled) continue;
						countingCellsHavingPieces++;
					}
					if (countingCellsHavingPieces <= criticalPoint) {
						countingCellsReachingCriticalPoint++;
					}
				}
				break;
			case PieceType.FrozenPiece:
				for (int j = 0; j < cells.Count; j++) {
					var cell = cells[j];
					var freeze = cell.piece as FillSpot;
					if (freeze.TurnsLeft <= criticalPoint) {
						countingCellsReachingCriticalPoint++;
					}
				}
				break;
		}
		
		return cells.Count == countingCellsReachingCriticalPoint && countingCellsReachingCriticalPoint == 1;
	}
}
