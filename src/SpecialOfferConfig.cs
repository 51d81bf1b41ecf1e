/// <summary>
/// Read from the server config under the SpecialOfferConfig name: the timed no-ads pack offered on
/// the map (AdFreePeriodEndManager).
/// </summary>
[Synetro.ConfigProvider("SpecialOfferConfig")]
public class SpecialOfferConfig
{
    /// <summary>
    /// Seconds the pack stays on offer after it is first shown.
    /// </summary>
    [JsonSerializable("AdFreePeriodEndPackDuration", null)]
    public int AdFreePeriodEndPackDuration { get; set; }

    /// <summary>
    /// Seconds of play between two showings of the pack.
    /// </summary>
    [JsonSerializable("AdFreePeriodEndPackInterval", null)]
    public int AdFreePeriodEndPackInterval { get; set; }

    /// <summary>
    /// Interstitials the player must have seen before the pack is offered.
    /// </summary>
    [JsonSerializable("AdFreePeriodEndPackNrOfInterstitialViewsRequired", null)]
    public int AdFreePeriodEndPackNrOfInterstitialViewsRequired { get; set; }
}
