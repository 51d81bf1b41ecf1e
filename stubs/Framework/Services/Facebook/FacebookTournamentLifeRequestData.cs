// Stand-in for the maker's Facebook SDK request records: a friend's "tournamentLife" request.
namespace VelviNia.PuzzleGame.FacebookSDK
{
	public class FacebookTournamentLifeRequestData : FacebookRequestData
	{
		public FacebookTournamentLifeRequestData()
		{
			RequestType = "tournamentLife";
		}
	}
}
