// Stand-in for the Fyber ads SDK (FyberPlugin): a banner; none ever loads, so none is shown.
namespace FyberPlugin
{
	public class BannerAd : Ad
	{
		private BannerAdCallback bannerCallback;

		public BannerAd() : base(AdFormat.BANNER)
		{
		}

		public BannerAd WithBannerAdCallback(BannerAdCallback callback)
		{
			bannerCallback = callback;
			return this;
		}

		/// <summary>
		/// A banner cannot be put on screen here: it reports an error.
		/// </summary>
		public override void Start()
		{
			if (bannerCallback != null)
			{
				bannerCallback.OnAdError(this, "No banner can be shown");
			}
		}

		public void Destroy()
		{
		}
	}
}
