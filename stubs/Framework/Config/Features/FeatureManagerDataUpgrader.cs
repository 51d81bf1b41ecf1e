// Replacement for the maker's feature-manager save upgrader: brings saved feature state to the current layout.
using System.Collections;

public static class FeatureManagerDataUpgrader
{
	private const string StateKey = "fmps";

	/// <summary>
	/// The saved layout is the current one; only a missing or non-object feature state (from a save
	/// older than the feature manager) is dropped, so the new default state is used.
	/// </summary>
	public static void UpgradeFeatureManager(Hashtable privateSettings, Hashtable publicSettings)
	{
		if (privateSettings != null && privateSettings.ContainsKey(StateKey) && !(privateSettings[StateKey] is Hashtable))
		{
			privateSettings.Remove(StateKey);
		}
	}
}
