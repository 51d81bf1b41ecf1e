/*
 * Describes the achievements configuration that is read by key through serialization attributes.
 * It holds a level count that gates notifications and a list of entries, each pairing a mission ID
 * with a reward type and an amount.
 */
using Synetro;

/// <summary>
/// Contains all the data for the main menu achievements.
/// </summary>
[ConfigProvider("AchievementsConfig")]
public class AchievementsConfig
{
    [JsonSerializable("LevelUnlockedRequiredForNotification")]
    public int LevelUnlockedRequiredForNotification { get; set; }

    [JsonSerializable("Achievements", typeof(AchievementInfo))]
    public System.Collections.Generic.List<AchievementInfo> Achievements { get; set; }
}

public class AchievementInfo
{

    [JsonSerializable("ID")]
    public string ID { get; set; }
    
    [JsonSerializable("Type")]
    public AchievementRewardType Type { get; set; }
    
    [JsonSerializable("Reward")]
    public int Reward { get; set; }
}
