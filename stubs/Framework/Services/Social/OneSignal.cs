// Stand-in for the OneSignal push-notification SDK (OneSignal): the tags the game sets are kept and printed; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class OneSignal
{
	private static readonly Dictionary<string, string> tags = new Dictionary<string, string>();

	/// <summary>
	/// The tags last set, by key.
	/// </summary>
	public static Dictionary<string, string> Tags
	{
		get { return tags; }
	}

	public static void SendTag(string key, string value)
	{
		tags[key] = value;
		Debug.Log("OneSignal stand-in: tag " + key + "=" + value);
	}
}
