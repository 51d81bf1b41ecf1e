// Stand-in for the Fyber ads SDK (FyberPlugin): the answer to a virtual-currency request.
namespace FyberPlugin
{
	public interface VirtualCurrencyCallback : Callback
	{
		void OnError(VirtualCurrencyErrorResponse response);

		void OnSuccess(VirtualCurrencyResponse response);
	}
}
