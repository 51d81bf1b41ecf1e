// Stand-in for the maker's Facebook SDK request records (VelviNia.PuzzleGame.FacebookSDK): what a received app request carries.
namespace VelviNia.PuzzleGame.FacebookSDK
{
	/// <summary>
	/// A request from a friend: its kind ("key", "life", "tournamentLife") and the sender.
	/// </summary>
	public class FacebookRequestData
	{
		public string RequestType { get; set; }

		public string RequestSenderFacebookId { get; set; }
	}
}
