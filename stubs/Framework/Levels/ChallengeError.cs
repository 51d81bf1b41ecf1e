// Replacement for the maker's challenge event library (VelviNia.Piglet.ChallengeEvent): why a challenge call failed.
namespace VelviNia.Piglet.ChallengeEvent
{
	public enum ChallengeError
	{
		None,
		NetworkError,
		ChallengeEnded,
		Unknown
	}
}
