/*
 * Holds a level's data for a 9 by 9 board: the cell list, spawn and bomb settings, the goal and
 * its limit, star thresholds, boosters and hard mode parameters. Each field is marked with a
 * Hashable default. The constructor sets the defaults of a 20 move, 10000 point level. Helper
 * properties derive move counts and hard mode goals from these fields. CellInfo stores each cell's
 * piece as one id, which its PieceType and PieceColor properties read and rewrite through
 * PiecesDatabase.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level : LevelAssetBase
{
	public const int NUM_CELLS_X = 9;

	public const int NUM_CELLS_Y = 9;

	[Hashable(null)]
	[HideInInspector]
	public List<CellInfo> cells;

	[Hashable(2), HideInInspector]
	public int maxBombsOnBoard = 2;

	[Hashable(null), HideInInspector]
	public List<int> enabledColours;

	[Hashable(null), HideInInspector]
	public List<TutorialStep> tutorialSteps;

	[Hashable(false), HideInInspector]
	public bool spawnTimeBombs;

	[Hashable(5), HideInInspector]
	public int bombTime = 5;
    
    [Hashable(true), HideInInspector]
    public bool enableAftermath = true;

    [Hashable(1), HideInInspector]
    public int spawnWebAmount = 1;

    [Hashable(0), HideInInspector]
	public int bombSpawnProbabilityPct;

	[Hashable(false), HideInInspector]
	public bool disablePowers;

	[Hashable(null), HideInInspector]
	public LimitType limitType;

	[Hashable(0), HideInInspector]
	public int limit;

	[Hashable(null), HideInInspector]
	public GoalType goalType;

	[Hashable(null), HideInInspector]
	public List<int> amountPerColor;

	[Hashable(0), HideInInspector]
	public int goalAmount;

	[Hashable(null), HideInInspector]
	public int[] starThresholds;

	[Hashable(1), HideInInspector]
	public int maxJarsOnBoard = 1;

	[Hashable(0.25f), HideInInspector]
	public float chanceForExtraMoveFreeBee = 0.25f;

	[Hashable(null), HideInInspector]
	public HardLevelParameters hardLevelParameters;

	[Hashable(null), HideInInspector]
	public List<StartBoosterType> boosters;

	[Hashable(null), HideInInspector]
	public List<StartBoosterType> disabledBoosters;

	[Hashable(false), HideInInspector]
	public bool noRandomColorSeed;
	
	[Hashable(null), HideInInspector]
	public List<Level> questLevels;

	[Hashable(false), HideInInspector]
	public bool useSlowBuildupAnimations;

	[Hashable(false), HideInInspector]
	public bool useSlowCollectionAnimations;

	private LevelValidator levelValidator;

	/// <summary>
	/// Zero for any limit type other than moves; with the default Moves limit of 20 this returns
	/// 20.
	/// </summary>
	public int MovesAvailable => (limitType == LimitType.Moves) ? limit : 0;

	/// <summary>
	/// The hard mode move count comes from hardLevelParameters, which the constructor creates,
	/// instead of from limit.
	/// </summary>
	public int MovesAvailableHardMode => (limitType == LimitType.Moves) ? hardLevelParameters.limit : 0;

	/// <summary>
	/// Only points and drop piece goals get the hard mode addition, e.g. goalAmount 10000 with
	/// goalAmountToAd 500 gives 10500; other goal types keep goalAmount.
	/// </summary>
	public int GoalAmountHardMode => (goalType == GoalType.Points || goalType == GoalType.CollectDropPieces) ? (goalAmount + hardLevelParameters.goalAmountToAd) : goalAmount;

    /// <summary>
    /// Counts cells holding the given piece type, leaving out disabled cells.
    /// </summary>
    public int GetNumberOfPieceType(PieceType type)
	{
		int count = 0;
		foreach (CellInfo cell in cells)
		{
			if (cell.cellType != CellType.Disabled && cell.PieceType == type)
			{
                count++;
			}
		}
		return count;
	}

    /// <summary>
    /// Counts cells with any slime rather than summing amounts, so two cells with amounts 2 and 3
    /// give 2.
    /// </summary>
    public int GetNumberOfSlime()
    {
        int count = 0;
        foreach (CellInfo cell in cells)
        {
            if (cell.slimeAmount > 0)
            {
                count++;
            }
        }
        return count;
    }

    public Level()
	{
		// Only the capacity is set to 81; the list starts empty.
		cells = new List<CellInfo>(NUM_CELLS_X * NUM_CELLS_Y);
		starThresholds = new int[3]
		{
			1000,
			2000,
			3000
		};
		// Three booster slots by default, the last set to None.
		boosters = new List<StartBoosterType>
		{
			StartBoosterType.PowerPieces,
			StartBoosterType.PiecePainter,
			StartBoosterType.None
		};
		disabledBoosters = new List<StartBoosterType>
		{
			StartBoosterType.None,
			StartBoosterType.None,
			StartBoosterType.None
		};
		amountPerColor = new List<int>();
		limit = 20;
		limitType = LimitType.Moves;
		goalType = GoalType.Points;
		goalAmount = 10000;
		// Colours 0 to 3 are enabled by default.
		enabledColours = new List<int>(4)
		{
			0,
			1,
			2,
			3
		};
		maxJarsOnBoard = 1;
		hardLevelParameters = new HardLevelParameters();
		levelValidator = new LevelValidator(this);
	}

	public static bool InTestMode => false;

    [System.Serializable]
	public class CellInfo
	{
		public PieceType PieceType
		{
			get
			{
				return PiecesDatabase.GetPieceType(pieceId);
			}
			// The current colour is kept, except that types without colour, apart from Coffee, are
			// stored with Red so the id lookup always gets a colour.
			set
			{
				PieceColor color = PiecesDatabase.GetPieceColor(pieceId);
				if (!value.HasColor() && value != PieceType.Coffee)
				{
					color = PieceColor.Red;
				}
				pieceId = PiecesDatabase.GetPieceId(value, color);
			}
		}

		public PieceColor PieceColor
		{
			get
			{
				return PiecesDatabase.GetPieceColor(pieceId);
			}
			// The piece type is kept and only the colour part of the id changes.
			set
			{
				pieceId = PiecesDatabase.GetPieceId(PiecesDatabase.GetPieceType(pieceId), value);
			}
		}

		public CellType cellType;

		public int tunnelCellId = -1;

        public bool dontSpawn;

        public bool dontSpawnDrops;

        public bool dontSpawnBombs;

		public bool noJarCollect;

		/// <summary>
		/// A new cell starts as a normal piece of unknown colour.
		/// </summary>
		public int pieceId = PiecesDatabase.GetPieceId(PieceType.Normal, PieceColor.Unknown);

		public Direction direction;

		public Direction spawnDirection;

		public int fillAmount;

		public int conveyorLoop = -1;

        public int slimeAmount;

		public int startFill;

		public bool trapped;

		public List<PieceType> spawnList = new List<PieceType>();

		public List<float> spawnProbabilities = new List<float>();

		public List<int> maxAllowedForSpawn = new List<int>();

		/// <summary>
		/// Only the fields listed below are copied; spawnDirection, conveyorLoop and the three
		/// spawn lists keep this cell's own values.
		/// </summary>
		public void CopyFrom(CellInfo other)
		{
			cellType = other.cellType;
			tunnelCellId = other.tunnelCellId;
			dontSpawn = other.dontSpawn;
			dontSpawnDrops = other.dontSpawnDrops;
			dontSpawnBombs = other.dontSpawnBombs;
			noJarCollect = other.noJarCollect;
			pieceId = other.pieceId;
			direction = other.direction;
			fillAmount = other.fillAmount;
            slimeAmount = other.slimeAmount;
            startFill = other.startFill;
			trapped = other.trapped;
		}
	}
}
