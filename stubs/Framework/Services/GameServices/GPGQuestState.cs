// Stand-in for the Prime31 Google Play Game Services plugin (Prime31.GPGQuestState): the state of a quest.
namespace Prime31
{
	public enum GPGQuestState
	{
		Upcoming = 1,
		Open = 2,
		Accepted = 3,
		Completed = 4,
		Expired = 5,
		Failed = 6
	}
}
