// Stand-in for the maker's analytics base (AnalyticsBase): starts an analytics session (a fresh record in SynetroAnalytics.Instance) with its settings; nothing is sent.
using SynetroAnalytics;

public class AnalyticsBase
{
	public AnalyticsBase(CloudClient cloudClient, AdjustSettings adjustSettings, string appId, Config config)
	{
		Instance = this;
		CloudClient = cloudClient;
		AdjustSettings = adjustSettings;
		AppId = appId;
		AdjustAttribution = new com.adjust.sdk.AdjustAttribution { network = "Organic" };
		SynetroAnalytics.Instance.Clear();
		SynetroAnalytics.Instance.ConfigurationUpdated(config);
	}

	/// <summary>
	/// The analytics object last created.
	/// </summary>
	public static AnalyticsBase Instance { get; private set; }

	/// <summary>
	/// Where this install came from, as the attribution SDK reports it: organic.
	/// </summary>
	public com.adjust.sdk.AdjustAttribution AdjustAttribution { get; private set; }

	protected CloudClient CloudClient { get; private set; }

	protected AdjustSettings AdjustSettings { get; private set; }

	protected string AppId { get; private set; }
}
