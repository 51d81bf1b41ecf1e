/// <summary>
/// Read from the server config under the DifficultyConfig name: whether the level start screen
/// names a hard level as such.
/// </summary>
[Synetro.ConfigProvider("DifficultyConfig")]
public class DifficultyConfig
{
    [JsonSerializable("ShowLevelDifficulty", null)]
    public bool ShowLevelDifficulty { get; set; }
}
