/*
 * Groups a user's settings into a private and a public part. The private part gathers the
 * persistable state of fourteen game managers alongside lives, coins and a set of boolean flags,
 * each under a short JsonSerializable key. Its constructor creates a fresh state object for every
 * manager and seeds the paying-user flag from SynetroPlayerPrefs. DataEqual then compares two
 * instances on a subset of their fields.
 */
using UnityEngine;
using VelviNia.PuzzleGame.MainLevels;
using VelviNia.SynetroDB;

/// <summary>
/// Unlike every PrivateUserSettings property, neither part here carries a JsonSerializable key.
/// </summary>
public class LocalUserSettings
{
	public PrivateUserSettings Private { get; set; }
	public PublicUserSettings Public { get; set; }
}

public class PrivateUserSettings
{
	/// <summary>
	/// Every manager state property gets a new object here, and DataEqual depends on that because
	/// it calls DataEqual on each state of this instance with no null check; Lives, Coins and the
	/// flags keep their zero or false defaults.
	/// </summary>
	public PrivateUserSettings()
	{
		LevelDatabaseState = new MainProgressionManager.PersistableState();
		GateManagerState = new GateManager.PersistableState();
		BoostManagerState = new BoostManager.PersistableState();
		AchievementsManagerState = new AchievementsManager.PersistableState();
		GameStatisticsState = new GameStatistics.PersistableState();
		PresentsManagerState = new PresentsManager.PersistableState();
		DailyQuestManagerState = new DailyQuestManager.PersistableState();
		VipManagerState = new VipManager.PersistableState();
		TournamentManagerState = new TournamentManager.PersistableState();
		ThemeHuntManagerState = new VelviNia.PuzzleGame.ThemeHunt.ThemeHuntManagerBase.PersistableState();
		ReengagementRewardsState = new VelviNia.PuzzleGame.ReengagementRewards.PersistableState();
		FeatureManagerState = new VelviNia.FeatureManager.FeatureManagerPersistableState();
		MasteryChallengeManagerState = new MasteryChallengeManager.PersistableState();
		AdFreePeriodEndManagerState = new AdFreePeriodEndManager.PersistableState();
		// The paying-user flag is read from the "PersistIsPayingUser" preference with false passed
		// as the default, instead of being left at false like the other flags.
		IsPayingUser = SynetroPlayerPrefs.GetBool("PersistIsPayingUser", false);
	}

	/// <summary>
	/// Each key is a short string distinct from the others in this class, and the attribute
	/// argument, not the property name, gives the key.
	/// </summary>
	[JsonSerializable("tu")]
	public TournamentManager.PersistableState TournamentManagerState { get; set; }

	[JsonSerializable("vi")]
	public VipManager.PersistableState VipManagerState { get; set; }

	[JsonSerializable("dq")]
	public DailyQuestManager.PersistableState DailyQuestManagerState { get; set; }

	[JsonSerializable("gm")]
	public GateManager.PersistableState GateManagerState { get; set; }

	[JsonSerializable("le")]
	public MainProgressionManager.PersistableState LevelDatabaseState { get; set; }

	[JsonSerializable("bo")]
	public BoostManager.PersistableState BoostManagerState { get; set; }

	[JsonSerializable("ac")]
	public AchievementsManager.PersistableState AchievementsManagerState { get; set; }

	[JsonSerializable("st")]
	public GameStatistics.PersistableState GameStatisticsState { get; set; }

	[JsonSerializable("cp")]
	public PresentsManager.PersistableState PresentsManagerState { get; set; }

	[JsonSerializable("th")]
	public VelviNia.PuzzleGame.ThemeHunt.ThemeHuntManagerBase.PersistableState ThemeHuntManagerState { get; set; }

	[JsonSerializable("fmps")]
	public VelviNia.FeatureManager.FeatureManagerPersistableState FeatureManagerState { get; set; }

	[JsonSerializable("rer")]
	public VelviNia.PuzzleGame.ReengagementRewards.PersistableState ReengagementRewardsState { get; set; }

	[JsonSerializable("mcs")]
	public MasteryChallengeManager.PersistableState MasteryChallengeManagerState { get; set; }

	[JsonSerializable("afp")]
	public AdFreePeriodEndManager.PersistableState AdFreePeriodEndManagerState { get; set; }

	[JsonSerializable("ssa")]
	public bool IsSubscriptionSystemActivated { get; set; }

	[JsonSerializable("npa")]
	public bool IsNoAdsPackSystemActivated { get; set; }

	[JsonSerializable("li")]
	public int Lives { get; set; }

	[JsonSerializable("uli")]
	public int UnlimitedLivesSecondsSaved { get; set; }

	[JsonSerializable("co")]
	public int Coins { get; set; }

	[JsonSerializable("lu")]
	public bool LikeUsFreeBeeConsumed { get; set; }

	[JsonSerializable("ft")]
	public bool FollowUsFreeBeeConsumedTwitter { get; set; }

	[JsonSerializable("fi")]
	public bool FollowFreeBeeConsumedInstagram { get; set; }

	[JsonSerializable("fy")]
	public bool FollowFreeBeeConsumedYoutube { get; set; }

	/// <summary>
	/// Starts from the preference read in the constructor; this auto-property's setter does not
	/// write back to SynetroPlayerPrefs.
	/// </summary>
	[JsonSerializable("pu")]
	public bool IsPayingUser { get; set; }

	/// <summary>
	/// Returns true only when Lives, UnlimitedLivesSecondsSaved, Coins and twelve manager states
	/// all match, and &amp;&amp; stops at the first mismatch. other is read on the first
	/// comparison, so it must not be null. The seven boolean flags, MasteryChallengeManagerState
	/// and AdFreePeriodEndManagerState are not compared, so instances differing only there count as
	/// equal.
	/// </summary>
	public bool DataEqual(PrivateUserSettings other)
	{
		// For example, Lives 3 against 5 returns false at once, before any state's DataEqual runs.
		return Lives == other.Lives &&
			UnlimitedLivesSecondsSaved == other.UnlimitedLivesSecondsSaved &&
			Coins == other.Coins &&
			LevelDatabaseState.DataEqual(other.LevelDatabaseState) &&
			GateManagerState.DataEqual(other.GateManagerState) &&
			BoostManagerState.DataEqual(other.BoostManagerState) &&
			AchievementsManagerState.DataEqual(other.AchievementsManagerState) &&
			GameStatisticsState.DataEqual(other.GameStatisticsState) &&
			PresentsManagerState.DataEqual(other.PresentsManagerState) &&
			DailyQuestManagerState.DataEqual(other.DailyQuestManagerState) &&
			VipManagerState.DataEqual(other.VipManagerState) &&
			TournamentManagerState.DataEqual(other.TournamentManagerState) &&
			ThemeHuntManagerState.DataEqual(other.ThemeHuntManagerState) &&
			FeatureManagerState.DataEqual(other.FeatureManagerState) &&
			ReengagementRewardsState.DataEquals(other.ReengagementRewardsState);
	}
}
