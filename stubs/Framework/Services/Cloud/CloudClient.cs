// Stand-in for the game server client (CloudClient): the device, the signed-in user, friends and the user-settings sync, answered by the stand-in CloudServer.
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Registers this install as a device at once (no network is needed for the stand-in server).
/// A user exists only after a Facebook sign-in, which never succeeds here, so HasValidUser stays
/// false, the friend list stays empty and the settings calls answer "no user".
/// Values of the game's own types (its CloudUserSettings, PublicUserSettings) are handed over as
/// dynamic, since this library cannot name them.
/// </summary>
public class CloudClient
{
	private readonly List<CloudUser> cachedFriends = new List<CloudUser>();

	public CloudClient()
	{
		CloudServer server = new CloudServer();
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
	/// The signed-in user: no one.
	/// </summary>
	public CloudUser CachedMe
	{
		get { return null; }
	}

	public bool HasValidUser
	{
		get { return CachedMe != null; }
	}

	/// <summary>
	/// The signed-in user's friends: no one.
	/// </summary>
	public List<CloudUser> CachedFriends
	{
		get { return cachedFriends; }
	}

	/// <summary>
	/// The player's own record or a friend's: with no user and no friends, null.
	/// </summary>
	public CloudUser GetUserForCloudId(string cloudId)
	{
		return null;
	}

	/// <summary>
	/// The game's PublicUserSettings kept for that user: none is kept without a user.
	/// </summary>
	public dynamic GetSettingsForCloudUser(CloudUser user)
	{
		return null;
	}

	public IEnumerator GetUserSettings(Action<object, dynamic> callback)
	{
		yield return null;
		callback("No user signed in", null);
	}

	public IEnumerator CreateUserSettings(Hashtable privateSettings, Hashtable publicSettings, Action<object, dynamic> callback)
	{
		yield return null;
		callback("No user signed in", null);
	}

	public IEnumerator UpdateUserSettings(Hashtable privateSettings, Hashtable publicSettings, int version, Action<object, dynamic, bool> callback)
	{
		yield return null;
		callback("No user signed in", null, false);
	}
}
