// Stand-in for the HockeyApp crash-reporting SDK (HockeySDKCommon): log lines go to the engine's log, nothing is sent.
using UnityEngine;

public static class HockeySDKCommon
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}

	public static void LogException(string message)
	{
		Debug.LogError(message);
	}
}
