public static class GameConstants
{

    /// <summary>
    /// Scoring values.
    /// </summary>
    public const int BASE_POINTS_CASCADED	= 50;	// points for matching 3
    public const int POWERPIECE_POINTS		= 500;	//scaling according to powerpiece level

    public const int BASE_POINTS_DRAGGED	= 200;	// points for matching 3 using drag moves
    public const int PIECE_LONG_BONUS		= 50;	// bonus for creating longer chains - will be added for each # of PIECE_BONUS_EVERY_NTH pieces
    public const int PIECE_BONUS_EVERY_NTH	= 3;	// add bonus for longer chains for every nth piece beyond minimum chain length

    public const int LENGTH_FOR_POWERPIECE	= 6;	// pieces in chain needed for creating powerpiece as result of drag
    public const int POWERPIECE_EVERY_NTH	= 4;	// after how many cascaded moves a powerpiece will be created

    public const int POINTS_FOR_JUMPER_MONSTER	= 1000;	// points for clearing a jumper monster
    public const int POINTS_FOR_OBSTACLE		= 50;	// points for clearing a waffle
    public const int POINTS_FOR_BOMBS			= 200;	// points for clearing a bomb
    public const int POINTS_FOR_KETCHUP			= 1000;	// points for clearing a ketchup
    public const int POINTS_FOR_KETCHUP_DROP	= 50;	// points for clearing a ketchup dropping on this field
    public const int POINTS_FOR_DROP_PIECE		= 500;	// points for collecting a drop piece
    public const int POINTS_FOR_ONION			= 1000;	// points for clearing an onion
    public const int POINTS_FILLSPOT			= 1000;	// got new piece on spot after free spot was created below the hex

    public const int AFTERMATH_MULTIPLIER			= 5;	// points are multiplied by this constant during after math mode
    public const int AFTERMATH_POINTS_PER_MOVE_LEFT	= 3900;	// points for moves left at end of level

    public const int NUM_MOVES_IN_CONTINUE				= 5;	// continuing a level will give this amount of moves in continue mode
    public const int NUM_MOVES_IN_EXTRA_MOVES_BOOSTER	= 5;	// level goals will be increased by this amount of moves
    public const int NUM_SECONDS_IN_CONTINUE			= 15;	// continuing a level will give this amount of seconds in continue mode
    public const int INTERVAL_FOR_FREE_POWERPIECES		= 12;	// after how many moves will gifts be opened in levels that have JarReachBottom goals

    public const int CHAIN_LENGTH_FOR_PUNCHLINE			= 10;	// number of pieces that need to be matched in a drag to get a punchline

    public const int INITIAL_LIVES						= 5;	// default number of lives

	#region Game Logic

	// base points for a chain, plus a bonus for every third piece
	public static int CalculateBaseChainPoints(int numInChain)
	{
		int numBonus = numInChain / PIECE_BONUS_EVERY_NTH;
		return BASE_POINTS_DRAGGED + numBonus * PIECE_LONG_BONUS;
	}

	#endregion

}
