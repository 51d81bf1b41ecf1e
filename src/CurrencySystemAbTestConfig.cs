/// <summary>
/// Currency test configuration section: a flag, a fallback string setting and the starting coin
/// count.
/// </summary>
public class CurrencySystemAbTestConfig
{
    [JsonSerializable("UseDeltaDNA")]
    public bool UseDeltaDNA { get; set; }

    [JsonSerializable("UseThisIfDeltaDNAIsNotInUse")]
    public string UseThisIfDeltaDNAIsNotInUse { get; set; }

    [JsonSerializable("InitialNumberOfCoins")]
    public int InitialNumberOfCoins { get; set; }
}
