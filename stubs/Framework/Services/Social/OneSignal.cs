// Stand-in for the OneSignal push-notification SDK (OneSignal): the tags the game sets are printed; nothing is sent.
using UnityEngine;

public static class OneSignal
{
	public static void SendTag(string key, string value)
	{
		Debug.Log("OneSignal stand-in: tag " + key + "=" + value);
	}
}
