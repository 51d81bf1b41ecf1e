// Stand-in for the game server client (CloudClient): the device, the signed-in user, friends and the user-settings sync, answered by the stand-in CloudServer.
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Registers this install as a device at once (no network is needed for the stand-in server).
/// A user exists only after a Facebook sign-in, which never succeeds here, so HasValidUser stays
/// false, the friend list stays empty and the settings calls answer "no user".
/// Values of the game's own types (its CloudUserSettings, PublicUserSettings) are handed over as
/// dynamic, since this library cannot name them; they are the game's objects at run time.
/// </summary>
public class CloudClient
{
	private readonly CloudServer server;
	private readonly List<CloudUser> cachedFriends = new List<CloudUser>();

	public CloudClient()
	{
		server = new CloudServer();
		Cloud = new Cloud(server);
		CachedDevice = new CloudDevice("device-" + SystemInfoHelper.DeviceID);
		server.DeviceId = CachedDevice.CloudId;
	}

	public event Action<CloudUser> UserChanged;

	public event Action FriendsAndSettingsSynced;

	/// <summary>
	/// The request channel to the server (tournament, challenge, features ...).
	/// </summary>
	public Cloud Cloud { get; private set; }

	public CloudDevice CachedDevice { get; private set; }

	public bool HasValidDevice
	{
		get { return CachedDevice != null; }
	}

	/// <summary>
	/// The signed-in user, or null.
	/// </summary>
	public CloudUser CachedMe { get; private set; }

	public bool HasValidUser
	{
		get { return CachedMe != null; }
	}

	/// <summary>
	/// The signed-in user's friends as the server last answered them: no one.
	/// </summary>
	public List<CloudUser> CachedFriends
	{
		get { return cachedFriends; }
	}

	/// <summary>
	/// The player's own record or a cached friend with that cloud id; null for anyone else.
	/// </summary>
	public CloudUser GetUserForCloudId(string cloudId)
	{
		if (string.IsNullOrEmpty(cloudId))
		{
			return null;
		}
		if (CachedMe != null && CachedMe.CloudId == cloudId)
		{
			return CachedMe;
		}
		return cachedFriends.Find(u => u.CloudId == cloudId);
	}

	/// <summary>
	/// The game's PublicUserSettings the server keeps for that user, or null when it keeps none.
	/// </summary>
	public dynamic GetSettingsForCloudUser(CloudUser user)
	{
		if (user == null || string.IsNullOrEmpty(user.CloudId))
		{
			return null;
		}
		Hashtable settings = server.GetUserSettings(user.CloudId);
		return settings == null ? null : GameTypes.FromHashtable("PublicUserSettings", settings["publicSettings"] as Hashtable);
	}

	/// <summary>
	/// Answers (error, the game's CloudUserSettings or null when the server keeps none).
	/// </summary>
	public IEnumerator GetUserSettings(Action<object, dynamic> callback)
	{
		yield return null;
		if (!HasValidUser)
		{
			callback("No user signed in", null);
			yield break;
		}
		object error = CallError("userSettings/get");
		callback(error, error == null ? Settings(server.GetUserSettings(CachedMe.CloudId)) : null);
	}

	/// <summary>
	/// Stores the first cloud copy of both halves and answers it (error, CloudUserSettings).
	/// </summary>
	public IEnumerator CreateUserSettings(Hashtable privateSettings, Hashtable publicSettings, Action<object, dynamic> callback)
	{
		yield return null;
		if (!HasValidUser)
		{
			callback("No user signed in", null);
			yield break;
		}
		object error = CallError("userSettings/create");
		callback(error, error == null ? Settings(server.CreateUserSettings(CachedMe.CloudId, privateSettings, publicSettings)) : null);
	}

	/// <summary>
	/// Uploads both halves made from the given version. Answers (error, settings, updated): updated
	/// with the new copy, or not updated with the server's newer copy to merge.
	/// </summary>
	public IEnumerator UpdateUserSettings(Hashtable privateSettings, Hashtable publicSettings, int version, Action<object, dynamic, bool> callback)
	{
		yield return null;
		if (!HasValidUser)
		{
			callback("No user signed in", null, false);
			yield break;
		}
		object error = CallError("userSettings/update");
		if (error != null)
		{
			callback(error, null, false);
			yield break;
		}
		bool updated;
		Hashtable settings = server.UpdateUserSettings(CachedMe.CloudId, privateSettings, publicSettings, version, out updated);
		callback(null, Settings(settings), updated);
		if (updated && FriendsAndSettingsSynced != null)
		{
			FriendsAndSettingsSynced();
		}
	}

	private object CallError(string method)
	{
		if (Cloud.FailRequests || Cloud.FailingMethods.Contains(method))
		{
			return "Could not reach the server";
		}
		return null;
	}

	private static object Settings(Hashtable table)
	{
		return GameTypes.FromHashtable("CloudUserSettings", table);
	}
}
