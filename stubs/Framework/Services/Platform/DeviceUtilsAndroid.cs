// Stand-in for the Android device-utilities plugin (DeviceUtilsAndroid): a screen of density 1.
public static class DeviceUtilsAndroid
{
	public static float getDensity()
	{
		return 1f;
	}
}
