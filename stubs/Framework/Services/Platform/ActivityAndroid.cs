// Stand-in for the Android activity plugin's app calls (ActivityAndroid): no other app is installed, none is launched.
using UnityEngine;

public static class ActivityAndroid
{
	public static bool isPackageInstalled(string packageName)
	{
		return false;
	}

	public static void launchOtherApp(string packageName)
	{
		Debug.Log("ActivityAndroid stand-in: not launching " + packageName);
	}
}
