// Replacement for the maker's SynetroPlayerPrefs over the engine's PlayerPrefs; "secured" values are stored as plain strings under their own keys.
using UnityEngine;

public static class SynetroPlayerPrefs
{
	private const string SecuredPrefix = "secured_";

	public static bool GetBool(string key, bool defaultValue)
	{
		return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) != 0 : defaultValue;
	}

	public static void SetBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
		PlayerPrefs.Save();
	}

	public static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}

	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}

	public static string GetSecuredString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(SecuredPrefix + key, defaultValue);
	}

	public static void SetSecuredString(string key, string value)
	{
		PlayerPrefs.SetString(SecuredPrefix + key, value);
		PlayerPrefs.Save();
	}
}
