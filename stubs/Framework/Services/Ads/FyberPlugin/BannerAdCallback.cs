// Stand-in for the Fyber ads SDK (FyberPlugin): the events of a banner.
namespace FyberPlugin
{
	public interface BannerAdCallback
	{
		void OnAdError(BannerAd ad, string error);
	}
}
