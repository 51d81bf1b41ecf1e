using VelviNia.FeatureManager;
using VelviNia.PuzzleGame.MainLevels;

/// <summary>
/// The one-life challenge feature ("OneLifeChallenge"): its levels carry the activated feature's
/// id in analytics. It activates when its configuration enables it and the player has reached its
/// level.
/// </summary>
public class OneLifeChallengeManager : FeatureTypeHandlerBase
{
	public const string FEATURE_TYPE = "OneLifeChallenge";

	public OneLifeChallengeManager() : base(FEATURE_TYPE)
	{
	}

	public override bool CanActivateFeature(FeatureManager.FeatureScheduleInfo feature)
	{
		OneLifeChallengeConfig config = Synetro.ConfigurationManager.Get<OneLifeChallengeConfig>();
		return config.Enabled && MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber() >= config.LevelRequired;
	}

	/// <summary>
	/// Settings from the JSON key "OneLifeChallengeConfig".
	/// </summary>
	public class OneLifeChallengeConfig
	{
		[JsonSerializable("Enabled")]
		public bool Enabled { get; set; }

		[JsonSerializable("LevelRequired")]
		public int LevelRequired { get; set; }
	}
}
