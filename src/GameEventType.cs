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
    // ids 40 and up: events the board, the level session and the game's screens emit
    public const int Score = 40; // points given on the board; value = points
    public const int Points = 41; // bonus points given in the aftermath; value = points
    public const int ChainResolved = 42; // context = the resolved chain (List<Hex>)
    public const int PieceCleared = 43; // context = GameBoard.ClearedPieceArgs
    public const int GameOver = 44; // context = LevelSession.SessionState, value = human level number
    public const int OutOfMoves = 45;
    public const int MoveMade = 46;
    public const int Move = 47; // a move spent by the aftermath
    public const int GoalAchieved = 48;
    public const int BoosterUsed = 49; // context = StartBoosterType
    public const int LevelEnded = 50; // value = human level number
    public const int LevelSolved = 51; // value = human level number
    public const int MapItemsNeedUpdating = 52;
    public const int MapScreenStarted = 53;
    public const int LevelTopologyActivated = 54;
    public const int GameViewInitialized = 55; // value = level index
    public const int BoardUpdated = 56; // context = GameBoard
    public const int AwesomeMessage = 57;
    public const int PowerbeeCascade = 58; // context = HitInfo, value = power level
    public const int BusyBeeCreated = PowerbeeCascade; // the board counts cascading power pieces under this name
    public const int BusyBeeCascadedFive = 59;
    public const int BusyBeeCascadedWithabusyBee = 60;
    public const int EnabledRemovable = 61;
    public const int RemoveSpider = 62;
    public const int RemoveGolem = 63;
    public const int RemoveSlug = 64;
    public const int HoneyRemoved = 65;
    public const int SpreadWebToCell = 66;
    public const int TimeBombsDestroyed = 67; // value = count
    public const int SpecialBeesCreated = 68; // value = count
    public const int JarsOpened = 69; // value = count
    public const int FlowersCollected = 70; // value = count
    public const int L1_FoodRemoved = 71; // value = count
    public const int ClearImpossibleBoard = 72;
    public const int StartSpawnSnacktimeBonus = 73;
    public const int UsedFreeInSessionBooster = 74;
    public const int ContinuePurchasedInSession = 75;
    public const int FacebookKeyRequestFulfilled = 76;
    public const int FacebookLifeRequestFulfilled = 77;
    public const int FacebookTournamentLifeRequestFulfilled = 78;
	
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
