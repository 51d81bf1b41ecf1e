/// <summary>
/// Shop settings from the server config (ShopConfiguration).
/// </summary>
[Synetro.ConfigProvider("ShopConfiguration")]
public class ShopConfiguration
{
    /// <summary>
    /// The highest app version ("major.minor.patch") that still shows the remove-ads text in the
    /// shop; empty shows it nowhere.
    /// </summary>
    [JsonSerializable("MaximumVersionToShowAdRemovalTextIOS", null)]
    public string MaximumVersionToShowAdRemovalTextIOS { get; set; }
}
