// Stand-in for the Fyber ads SDK (FyberPlugin): a virtual-currency error.
namespace FyberPlugin
{
	public class VirtualCurrencyErrorResponse
	{
		public string Type { get; set; }

		public string Message { get; set; }
	}
}
