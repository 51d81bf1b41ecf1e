// Stand-in for the Prime31 Google Play Game Services plugin (Prime31.GPGQuestMilestone): a quest's current milestone (a plain record).
namespace Prime31
{
	public class GPGQuestMilestone
	{
	}
}
