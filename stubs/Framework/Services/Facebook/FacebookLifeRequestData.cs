// Stand-in for the maker's Facebook SDK request records: a friend's "life" request.
namespace VelviNia.PuzzleGame.FacebookSDK
{
	public class FacebookLifeRequestData : FacebookRequestData
	{
		public FacebookLifeRequestData()
		{
			RequestType = "life";
		}
	}
}
