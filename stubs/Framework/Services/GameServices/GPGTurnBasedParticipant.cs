// Stand-in for the Prime31 Google Play Game Services plugin (Prime31.GPGTurnBasedParticipant): a participant of a turn-based match (a plain record).
namespace Prime31
{
	public class GPGTurnBasedParticipant
	{
	}
}
