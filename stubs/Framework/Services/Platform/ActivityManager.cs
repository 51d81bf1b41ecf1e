// Stand-in for the Android activity plugin's resume events (ActivityManager): the app never leaves the foreground here.
using System;

public static class ActivityManager
{
	/// <summary>
	/// Raised when the app returns to the foreground; that never happens in this host.
	/// </summary>
	public static event Action onResumeEvent;

	/// <summary>
	/// Asks to ignore the next resume (an ad or store screen on top); no resume comes here.
	/// </summary>
	public static void PushIgnoreNextOnResumeEventIfNoNewIntent()
	{
	}

	public static void PopIgnoreNextOnResumeEventIfNoNewIntent()
	{
	}
}
