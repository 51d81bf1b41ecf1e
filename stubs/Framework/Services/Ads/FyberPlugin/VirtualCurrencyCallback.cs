// Stand-in for the Fyber ads SDK (FyberPlugin): the answer to a virtual-currency request (only the request error ever comes).
namespace FyberPlugin
{
	public interface VirtualCurrencyCallback : Callback
	{
	}
}
