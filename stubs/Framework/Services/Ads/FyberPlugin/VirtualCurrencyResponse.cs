// Stand-in for the Fyber ads SDK (FyberPlugin): coins earned in the offer wall.
namespace FyberPlugin
{
	public class VirtualCurrencyResponse
	{
		public double DeltaOfCoins { get; set; }

		public string CurrencyName { get; set; }
	}
}
