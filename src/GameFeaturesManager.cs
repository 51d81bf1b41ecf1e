/*
 * Maps a feature to the player level at which it unlocks, read from per-feature configuration
 * objects. Features without a case report level 0.
 */
using System.Collections.Generic;

public class GameFeaturesManager
{
    public static int GetUnlockLevelForGameFeature(FeatureType feature)
    {
        switch (feature)
        {
            case FeatureType.DailyQuests:
                // Daily quests report two levels above the configured requirement; a configured 10
                // gives 12.
                return Synetro.ConfigurationManager.Get<DailyQuestConfig>().LevelRequiredForDailyQuests + 2;
            case FeatureType.VIB:
                return Synetro.ConfigurationManager.Get<VipProgramConfig>().LevelRequiredForVip;
			case FeatureType.Tournament:
				return Synetro.ConfigurationManager.Get<TournamentConfig>().LevelNrRequiredForTournament;
		}

        return 0;
    }

    public static List<int> GetUnlockLevelsForFeatures()
    {
        List<int> featureUnlocklevels = new List<int>();

        // The list order is fixed: daily quests, tournament, then VIP.
        featureUnlocklevels.Add(GetUnlockLevelForGameFeature(FeatureType.DailyQuests));
        featureUnlocklevels.Add(GetUnlockLevelForGameFeature(FeatureType.Tournament));
        featureUnlocklevels.Add(GetUnlockLevelForGameFeature(FeatureType.VIB));

        return featureUnlocklevels;
    }
}
