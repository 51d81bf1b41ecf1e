// Stand-in for the Fyber ads SDK (FyberPlugin): the offer wall's coin request; with no server to ask it answers a request error.
namespace FyberPlugin
{
	public class VirtualCurrencyRequester
	{
		private VirtualCurrencyCallback callback;

		public static VirtualCurrencyRequester Create()
		{
			return new VirtualCurrencyRequester();
		}

		public VirtualCurrencyRequester WithCallback(VirtualCurrencyCallback currencyCallback)
		{
			callback = currencyCallback;
			return this;
		}

		public void Request()
		{
			if (callback != null)
			{
				callback.OnRequestError(new RequestError("No network: the currency server is not reached"));
			}
		}
	}
}
