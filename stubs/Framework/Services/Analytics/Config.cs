// Stand-in for the maker's analytics service settings (SynetroAnalytics.Config), read from the configuration section "SynetroAnalyticsConfig".
namespace SynetroAnalytics
{
	/// <summary>
	/// The service's settings; the stand-in records every event whatever they say.
	/// </summary>
	[Synetro.ConfigProvider("SynetroAnalyticsConfig")]
	public class Config
	{
	}
}
