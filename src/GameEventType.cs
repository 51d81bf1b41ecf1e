/// <summary>
/// Ids are passed around as ints and may be stored or sent elsewhere, so existing values must not
/// be renumbered; add new ones at the end.
/// </summary>
public struct GameEventType
{
    // deliver single game events to update the state and appearance of the controllers responsible
    public const int TurnResolved = 0; // the model is done with its calculations. a new view update can be created

    // deliver level meta events (something that clearly cuts the flow of the game model) so the rest of the game can react and deduct what action needs to be taken
    public const int LevelComplete = 1;
    public const int LevelFailed = 2;
    public const int NoChainsAvailable = 3;

    // deliver granular game events to be analyzable to relate them to in-game behavior like missions, tutorials and other feedbacks
    public const int RemovedWaffle = 4;
    public const int ClearedPiece = 5;
    public const int GotPoints = 6;
    public const int StartAfterMath = 7;
    public const int ConvertedMoveOrSecondToAfterMath = 8;
    public const int PurchasedItem = 9;
    public const int PowerPieceCascaded = 10; // when a powerpiece was created from a cascade move
    public const int ClearedBombsInOneMove = 11;
    public const int ClearedTilesInOneMove = 12;
    public const int ClearedJarsInOneMove = 13;
    public const int ClearedPowerPiecesInOneMove = 14;
    public const int ClearedFrozenPiecesInOneMove = 15;
    public const int UsedBooster = 16;
    public const int SentLife = 17;
    public const int WatchedFreeBoost = 18;
    public const int GotFirstPlaceOnHighscore = 19;
    public const int SlapJumperMonster = 20;
    public const int RemovedJumperMonster = 21; // on removal of jumper monster directly from board
    public const int ClearedTheBoard = 22;
    public const int TotalScoreInLevel = 23; // total score in level (to transmit to the microservices)
    public const int SentGateKey = 24;
    public const int FailedLevelInRow = 25;
    public const int RemovedSlug = 26;
    public const int LevelUnlocked = 27;
    public const int MapViewWillAppear = 28;
    public const int RemovedStomperMonster = 29;
    public const int BoosterUnlocked = 30;
    public const int FeatureUnlocked = 31;
    public const int SentTournamentLife = 32;
    public const int LevelStarted = 33;
    public const int PowerPieceHitPowerPiece = 34;
    public const int ConnectedPowerPieces = 35;
    public const int NiceMove = 36;
    public const int DraggedChain = 37;
    public const int HitPiece = 38;
    public const int JumperMonsterMoved = 39;
	
	#region conversion to/from int

	private int value;

	/// <summary>
	/// Implicit conversions both ways let plain ints and these constants be used interchangeably;
	/// any int is accepted, including values with no constant.
	/// </summary>
	public static implicit operator GameEventType(int val)
	{
		return new GameEventType { value = val };
	}

	public static implicit operator int(GameEventType t)
	{
		return t.value;
	}

	#endregion
}
