// Stand-in for the Fyber ads SDK (FyberPlugin): a banner size asked of an ad network.
namespace FyberPlugin
{
	public class NetworkBannerSize
	{
		public NetworkBannerSize(string network, int width, int height)
		{
			Network = network;
			Width = width;
			Height = height;
		}

		public string Network { get; private set; }

		public int Width { get; private set; }

		public int Height { get; private set; }
	}
}
