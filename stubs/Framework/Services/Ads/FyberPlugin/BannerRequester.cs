// Stand-in for the Fyber ads SDK (FyberPlugin): the banner request; no banner is shown, so none is available.
using System.Collections.Generic;

namespace FyberPlugin
{
	public class BannerRequester : Requester<BannerRequester>
	{
		private readonly List<NetworkBannerSize> sizes = new List<NetworkBannerSize>();

		public static BannerRequester Create()
		{
			return new BannerRequester();
		}

		public BannerRequester WithNetworkSize(NetworkBannerSize size)
		{
			sizes.Add(size);
			return this;
		}

		public override void Request()
		{
			AnswerNotAvailable(AdFormat.BANNER);
		}
	}
}
