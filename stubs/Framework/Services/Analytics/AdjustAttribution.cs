// Stand-in for the Adjust attribution SDK's install attribution (com.adjust.sdk.AdjustAttribution): with no attribution server, every install is organic.
namespace com.adjust.sdk
{
	public class AdjustAttribution
	{
		public string network;
	}
}
