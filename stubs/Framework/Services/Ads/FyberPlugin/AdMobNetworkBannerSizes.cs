// Stand-in for the Fyber ads SDK (FyberPlugin): AdMob's banner sizes.
namespace FyberPlugin
{
	public static class AdMobNetworkBannerSizes
	{
		public static readonly NetworkBannerSize BANNER = new NetworkBannerSize("AdMob", 320, 50);
		public static readonly NetworkBannerSize LEADERBOARD = new NetworkBannerSize("AdMob", 728, 90);
	}
}
