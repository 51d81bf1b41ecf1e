/// <summary>
/// Read from the server config under the PresentsConfig name: presents that appear on the board
/// from a level on, and how many collected presents open a booster.
/// </summary>
[Synetro.ConfigProvider("PresentsConfig")]
public class PresentsConfig
{
    public PresentsConfig()
    {
        PresentsRequiredForReward = 10;
    }

    /// <summary>
    /// Levels before this human level number have no presents.
    /// </summary>
    [JsonSerializable("LevelRequired", null)]
    public int LevelRequired { get; set; }

    /// <summary>
    /// Presents placed on the board in one level at most.
    /// </summary>
    [JsonSerializable("PresentsPerLevel", null)]
    public int PresentsPerLevel { get; set; }

    [JsonSerializable("PresentsRequiredForReward", null)]
    public int PresentsRequiredForReward { get; set; }
}
