/*
 * Exposes game data held in a single ScriptableObject asset through static properties, so callers
 * need no reference to the asset. The serialized sub-databases are read through Instance, which
 * loads the asset from Resources the first time any of them is used. The challenge and mastery
 * challenge properties do not use this asset: they look up the level database collection through
 * ManagerRepository on every access.
 */
using UnityEngine;

public class Database : ScriptableObject
{
	/// <summary>
	/// Assigned on the asset in the Unity inspector; a field left unassigned makes its static
	/// property return null.
	/// </summary>
	[SerializeField]
	private PiecesDatabase		pieces;

	[SerializeField]
	private CurvesDatabase		curves;
	
	[SerializeField]
	private SoundDatabase		sounds;

    [SerializeField]
    private BoosterDatabase boosterDatabase;

    [SerializeField]
    private ProgressDatabase progressDatabase;

    [SerializeField]
    private GoalsDatabase goalsDatabase;

    [SerializeField]
    private MissionDatabase achievementsDatabase;

    public static CurvesDatabase Curves
	{
		get
		{
			return Instance.curves;
		}
	}

	public static PiecesDatabase Pieces
	{
		get
		{
			return Instance.pieces;
		}
	}

	public static SoundDatabase Sounds
	{
		get
		{
			return Instance.sounds;
		}
	}

    public static BoosterDatabase BoosterDatabase
    {
        get
        {
            return Instance.boosterDatabase;
        }
    }

    public static ProgressDatabase ProgressDatabase
    {
        get
        {
            return Instance.progressDatabase;
        }
    }

    public static GoalsDatabase GoalsDatabase
    {
        get
        {
            return Instance.goalsDatabase;
        }
    }

    public static MissionDatabase AchievementsDatabase
    {
        get
        {
            return Instance.achievementsDatabase;
        }
    }

    /// <summary>
    /// The challenge levels, read from the level database collection under the map name
    /// "Challenge".
    /// </summary>
    public static ChallengeLevelDatabase ChallengeLevels
    {
        get
        {
            return VelviNia.Foundation.ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<ChallengeLevelDatabase>("Challenge");
        }
    }

    /// <summary>
    /// The mastery challenge levels, read from the level database collection under the map name
    /// "MasteryChallenge".
    /// </summary>
    public static MasteryChallengeDatabase MasteryChallengeDatabase
    {
        get
        {
            return VelviNia.Foundation.ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<MasteryChallengeDatabase>("MasteryChallenge");
        }
    }

    /// <summary>
    /// Cached asset, null until Instance is first read.
    /// </summary>
    private static Database instance;

	public static Database Instance
	{
		get
		{
			// If no asset named "Database" sits in a Resources folder, Resources.Load returns
			// null, so each later read tries to load again.
			if (instance == null)
			{
				instance = Resources.Load<Database>("Database");
			}
			
			return instance;
		}
	}
}
