/// <summary>
/// Read from the server config under the LivesConfig name: how many lives refill on their own,
/// how long each one takes, and the unlimited-lives bonus that comes with large coin packs.
/// </summary>
[Synetro.ConfigProvider("LivesConfig")]
public class LivesConfig
{
    public LivesConfig()
    {
        LifeRegenerationMaxCount = 5;
        LifeRegenerationTime = 1800;
        InfiniteLivesDurationInSeconds = 7200;
    }

    /// <summary>
    /// Lives refill one at a time up to this count; purchases may refill to it at once.
    /// </summary>
    [JsonSerializable("LifeRegenerationMaxCount", null)]
    public int LifeRegenerationMaxCount { get; set; }

    /// <summary>
    /// Seconds for one life to come back.
    /// </summary>
    [JsonSerializable("LifeRegenerationTime", null)]
    public int LifeRegenerationTime { get; set; }

    [JsonSerializable("MinCoinsPurchForInfLives", null)]
    public int MinCoinsPurchForInfLives { get; set; }

    [JsonSerializable("InfiniteLivesDurationInSeconds", null)]
    public int InfiniteLivesDurationInSeconds { get; set; }
}
