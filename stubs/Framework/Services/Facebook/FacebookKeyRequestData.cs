// Stand-in for the maker's Facebook SDK request records: a friend's "key" request.
namespace VelviNia.PuzzleGame.FacebookSDK
{
	public class FacebookKeyRequestData : FacebookRequestData
	{
		public FacebookKeyRequestData()
		{
			RequestType = "key";
		}
	}
}
