// Stand-in for the Fyber ads SDK (FyberPlugin): Facebook Audience Network's banner sizes.
namespace FyberPlugin
{
	public static class FacebookNetworkBannerSizes
	{
		public static readonly NetworkBannerSize BANNER_50 = new NetworkBannerSize("Facebook", 320, 50);
		public static readonly NetworkBannerSize BANNER_90 = new NetworkBannerSize("Facebook", 728, 90);
	}
}
