// Stand-in for the Fyber ads SDK (FyberPlugin): the ad formats.
namespace FyberPlugin
{
	public enum AdFormat
	{
		INTERSTITIAL,
		VIDEO,
		OFFER_WALL,
		BANNER
	}
}
