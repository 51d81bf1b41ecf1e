// Stand-in for the ad settings of the game's ad library (BBAdConfig, configuration section "BBAdConfig"): the ad-free trial's length.
public class BBAdConfig
{
	public BBAdConfig()
	{
		AdFreeTrialPeriodDuration = 86400;
	}

	/// <summary>
	/// Seconds of ad-free time a trial grants.
	/// </summary>
	[JsonSerializable("AdFreeTrialPeriodDuration")]
	public int AdFreeTrialPeriodDuration { get; set; }
}
