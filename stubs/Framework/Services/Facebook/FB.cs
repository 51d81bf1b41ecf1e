// Stand-in for the Facebook Unity SDK's static API (Facebook.Unity.FB): app events are recorded with the analytics stand-in, nothing is sent.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FB
	{
		public static void LogAppEvent(string logEvent, Dictionary<string, object> parameters)
		{
			SynetroAnalytics.Instance.Record("facebook", logEvent, new Dictionary<string, object>(parameters));
		}
	}
}
