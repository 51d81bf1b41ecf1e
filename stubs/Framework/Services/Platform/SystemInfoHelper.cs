// Stand-in for the device-info plugin (SystemInfoHelper): a phone, an install id kept in PlayerPrefs, no advertising id.
using System;
using UnityEngine;

public static class SystemInfoHelper
{
	private const string DeviceIdKey = "SystemInfoHelperDeviceId";

	/// <summary>
	/// This install's id: made once and kept in PlayerPrefs.
	/// </summary>
	public static string DeviceID
	{
		get
		{
			string id = PlayerPrefs.GetString(DeviceIdKey, string.Empty);
			if (string.IsNullOrEmpty(id))
			{
				id = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(DeviceIdKey, id);
				PlayerPrefs.Save();
			}
			return id;
		}
	}

	/// <summary>
	/// No advertising id is given out (so no tracker is ever called with one).
	/// </summary>
	public static string AID
	{
		get { return string.Empty; }
	}

	/// <summary>
	/// The app's version, three numbers ("1.0.0").
	/// </summary>
	public static string BundleShortVersion
	{
		get { return Application.version; }
	}

	public static bool IsTablet()
	{
		return false;
	}
}
