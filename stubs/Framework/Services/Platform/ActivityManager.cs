// Stand-in for the Android activity plugin's resume events (ActivityManager): the app never leaves the foreground here.
using System;

public static class ActivityManager
{
	private static int ignoreNextOnResumeCount;

	/// <summary>
	/// Raised when the app returns to the foreground; that never happens in this host.
	/// </summary>
	public static event Action onResumeEvent;

	/// <summary>
	/// How many callers currently ask to ignore the next resume (an ad or store screen on top).
	/// </summary>
	public static int IgnoreNextOnResumeCount
	{
		get { return ignoreNextOnResumeCount; }
	}

	public static void PushIgnoreNextOnResumeEventIfNoNewIntent()
	{
		ignoreNextOnResumeCount++;
	}

	public static void PopIgnoreNextOnResumeEventIfNoNewIntent()
	{
		if (ignoreNextOnResumeCount > 0)
		{
			ignoreNextOnResumeCount--;
		}
	}

	/// <summary>
	/// Raises the resume event, as the activity would (for tests of what runs on resume).
	/// </summary>
	public static void SimulateResume()
	{
		if (onResumeEvent != null)
		{
			onResumeEvent();
		}
	}
}
