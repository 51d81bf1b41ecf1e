// Stand-in for the Facebook Unity SDK's static API (Facebook.Unity.FB): app events are recorded with the analytics stand-in, nothing is sent.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FB
	{
		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			Dictionary<string, object> fields = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
			if (valueToSum.HasValue)
			{
				fields["valueToSum"] = valueToSum.Value;
			}
			SynetroAnalytics.Instance.Record("facebook", logEvent, fields);
		}
	}
}
