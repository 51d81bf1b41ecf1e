/*
 * JSON-bound challenge settings: the on switch, a minimum player level for each goal type and the
 * reward package. The order of the requirement entries also gives each goal type's set id.
 */
using System.Collections.Generic;

public class MasteryChallengeConfig
{
    public MasteryChallengeConfig()
    { }

    [JsonSerializable("Enabled")]
    public bool FeatureEnabled { get; set; }

    [JsonSerializable("LevelRequirements", typeof(MasteryChallengeLevelRequirements))]
    public List<MasteryChallengeLevelRequirements> MasteryChallengeLevelRequirements { get; set; }

    [JsonSerializable("RewardPackage")]
    public ItemPackage RewardPackage { get; set; }
}
