using System.Collections;

/// <summary>
/// Upgrading user settings should be the very first thing we do when the app is deployed on a user's device.
/// </summary>
public static class UserSettingsUpgrader
{
	public static void Upgrade(Hashtable privateSettings, Hashtable publicSettings)
	{
		// Delegates the private settings migration to the feature manager upgrader.
		FeatureManagerDataUpgrader.UpgradeFeatureManager(privateSettings, null);
	}
}
