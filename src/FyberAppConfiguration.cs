/// <summary>
/// Holds an integer app ID and a security token string.
/// </summary>
public class FyberAppConfiguration
{
    [JsonSerializable("AppID")]
    public int AppID { get; set; }

    [JsonSerializable("SecurityToken")]
    public string SecurityToken { get; set; }
}
