// Stand-in for the Adjust attribution SDK's event (com.adjust.sdk.AdjustEvent): a token and its parameters.
using System.Collections.Generic;

namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		public AdjustEvent(string eventToken)
		{
			EventToken = eventToken;
		}

		public string EventToken { get; private set; }

		public Dictionary<string, object> Parameters
		{
			get { return parameters; }
		}
	}
}
