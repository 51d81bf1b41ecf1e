// Stand-in for the maker's analytics service: the attribution (Adjust) tokens it is started with.
namespace SynetroAnalytics
{
	public class AdjustSettings
	{
		public string appToken;
		public string userRegisteredToken;
		public string userCheatedToken;
		public string iapToken;
		public string userIsPayingToken;
	}
}
