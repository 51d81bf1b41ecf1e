/*
 * Root configuration object that holds every configuration section as a JsonSerializable-tagged
 * property. Its constructor walks the public instance properties by reflection. Each null,
 * non-string, tagged property gets a new instance from its parameterless constructor, and the same
 * filling then runs inside that instance unless its type implements IList. A freshly built
 * Configuration therefore has non-null sections and empty lists at every tagged reference-typed
 * level. Strings, value types and non-public properties keep their defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelviNia.AgeInfo;
using VelviNia.PuzzleGame.ReengagementRewards;
using VelviNia.PuzzleGames.StarTournament;
using UnityEngine;

public class Configuration
{
	[JsonSerializable("InAppProducts", typeof(InAppProductConfig))]
	public List<InAppProductConfig> InAppProducts { get; set; }

	[JsonSerializable("ShopItems", typeof(ShopItem))]
	public List<ShopItem> ShopItems { get; set; }

	[JsonSerializable("ShopConfiguration")]
	public ShopConfiguration ShopConfiguration { get; set; }

	[JsonSerializable("PresentsConfig")]
	public PresentsConfig Presents { get; set; }

	[JsonSerializable("DailyQuestConfig")]
	public DailyQuestConfig DailyQuest { get; set; }

	[JsonSerializable("LivesConfig")]
	public LivesConfig Lives { get; set; }

	[JsonSerializable("ReviewConfig")]
	public ReviewConfig Review { get; set; }

	[JsonSerializable("SocialConfig")]
	public SocialConfig Social { get; set; }

	[JsonSerializable("GateConfig")]
	public GateConfig Gate { get; set; }

	[JsonSerializable("AdConfig")]
	public AdManagerBase.AdConfigContainer Ad { get; set; }

	[JsonSerializable("BBAdConfig")]
	public BBAdConfig BBAdConfig { get; set; }

	[JsonSerializable("SpecialOfferConfig")]
	public SpecialOfferConfig SpecialOffer { get; set; }

	[JsonSerializable("OffersConfig")]
	public OffersConfig OffersConfig { get; set; }

	[JsonSerializable("GooglePromotionConfig")]
	public GooglePromotionConfig GooglePromotion { get; set; }

	[JsonSerializable("CurrencySystemAbTest")]
	public CurrencySystemAbTestConfig CurrencySystemAbTest { get; set; }

	/// <summary>
	/// This is a value type, so SetDefaultConfigs always sees a non-null boxed value and leaves it
	/// at 0 until it is set.
	/// </summary>
	[JsonSerializable("Version")]
	public int Version { get; set; }

	[JsonSerializable("LocalNotificationConfig")]
	public LocalNotificationConfig LocalNotification { get; set; }

	[JsonSerializable("VipProgramConfig")]
	public VipProgramConfig Vip { get; set; }

	[JsonSerializable("TournamentConfig")]
	public TournamentConfig Tournament { get; set; }

	[JsonSerializable("ChallengeConfig")]
	public ChallengeConfig Challenge { get; set; }

	[JsonSerializable("CrossPromotionConfig")]
	public CrossPromotionConfig CrossPromotion { get; set; }

	[JsonSerializable("AchievementsConfig")]
	public AchievementsConfig AchievementsConfig { get; set; }

	[JsonSerializable("DifficultyConfig")]
	public DifficultyConfig DifficultyConfig { get; set; }

	[JsonSerializable("LiveVersionConfig")]
	public LiveVersionConfig LiveVersionConfig { get; set; }

	[JsonSerializable("WhatsNewConfig")]
	public WhatsNewConfig WhatsNewConfig { get; set; }

	[JsonSerializable("LevelReleaseConfig")]
	public LevelReleaseConfig LevelReleaseConfig { get; set; }

	[JsonSerializable("LevelRushConfig")]
	public LevelRushConfig LevelRushConfig { get; set; }

	[JsonSerializable("ThemeHuntConfig")]
	public ThemeHuntConfig ThemeHuntConfig { get; set; }

    [JsonSerializable("AnalyticsConfig")]
    public LorbeTo.Config Analytics { get; set; }

	[JsonSerializable("PopupConfig")]
	public MapPopupManager.PopupConfig PopupConfig { get; set; }

    [JsonSerializable("TreasureHuntConfig")]
    public TreasureHuntManager.TreasureHuntConfig TreasureHuntConfig { get; set; }

    [JsonSerializable("OneLifeChallengeConfig")]
    public OneLifeChallengeManager.OneLifeChallengeConfig OneLifeChallengeConfig { get; set; }

    [JsonSerializable("StarTournamentConfig")]
    public StarTournamentConfig StarTournamentConfig { get; set; }

    [JsonSerializable("AskForNotificationConfig")]
    public AskForNotificationManager.AskForNotificationConfig AskForNotificationConfig { get; set; }

	[JsonSerializable("GameSessionConfig")]
	public GameSessionConfig GameSessionConfig { get; set; }

    [JsonSerializable("MasteryChallengeConfig")]
    public MasteryChallengeConfig MasteryChallengeConfig { get; set; }

    [JsonSerializable("BackupConfiguration")]
    public UserSettingsBackupManager.Configuration BackupConfiguration { get; set; }

    [JsonSerializable("ReengagementRewardsConfig")]
    public Config ReengagementRewardsConfig { get; set; }

	[JsonSerializable("AgeInfoConfig")]
	public AgeInfoConfig AgeInfoConfig { get; set; }

	/// <summary>
	/// GetType() returns the runtime type, so the public properties of a derived class are
	/// filled too.
	/// </summary>
	public Configuration()
	{
		SetDefaultConfigs(GetType(), this);
	}

	/// <summary>
	/// Fills the null tagged properties of instance, which must be of type t. The recursion has no
	/// depth limit, so tagged section types must not lead back to themselves.
	/// </summary>
	private void SetDefaultConfigs(Type t, object instance)
	{
		// Only public properties are visited, so non-public ones such as ChallengeConfig.Rewards
		// stay null after construction.
		PropertyInfo[] properties = t.GetProperties(BindingFlags.Instance | BindingFlags.Public);
		for (int i = 0; i < properties.Length; i++)
		{
			PropertyInfo propertyInfo = properties[i];
			// Any exception from the getter, such as reading an indexer with no arguments, is
			// swallowed, and the property is then treated as unset.
			try
			{
				// Properties that are already set are kept, including any that the nested type's
				// own constructor assigned.
				if (propertyInfo.GetValue(instance, null) != null)
				{
					continue;
				}
			}
			catch (Exception)
			{
			}
			// string has no parameterless constructor, so Activator.CreateInstance would throw
			// MissingMethodException on it.
			if (propertyInfo.PropertyType == typeof(string))
			{
				continue;
			}
			// Inherited attributes count too. Properties without a JsonSerializable attribute are
			// never instantiated.
			object[] customAttributes = propertyInfo.GetCustomAttributes(true);
			for (int j = 0; j < customAttributes.Length; j++)
			{
				if (customAttributes[j] is JsonSerializable)
				{
					// The property type needs a public parameterless constructor. Otherwise the
					// exception escapes and the Configuration constructor fails.
					propertyInfo.SetValue(instance, Activator.CreateInstance(propertyInfo.PropertyType), null);
					// Lists stay empty and are not walked. Other types get their own null tagged
					// properties filled, using the instance just set, read back here.
					if (!propertyInfo.PropertyType.GetInterfaces().Contains(typeof(IList)))
					{
						SetDefaultConfigs(propertyInfo.PropertyType, propertyInfo.GetValue(instance, null));
					}
					// Stops after the first matching attribute so that the property is
					// instantiated only once.
					break;
				}
			}
		}
	}
}
