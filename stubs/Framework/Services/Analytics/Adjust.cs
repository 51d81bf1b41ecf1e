// Stand-in for the Adjust attribution SDK (com.adjust.sdk.Adjust): events are recorded with the analytics stand-in, nothing is sent.
using System.Collections.Generic;

namespace com.adjust.sdk
{
	public static class Adjust
	{
		public static void trackEvent(AdjustEvent adjustEvent)
		{
			if (adjustEvent == null)
			{
				return;
			}
			Dictionary<string, object> fields = new Dictionary<string, object>(adjustEvent.Parameters);
			SynetroAnalytics.Instance.Record("adjust", adjustEvent.EventToken, fields);
		}
	}
}
