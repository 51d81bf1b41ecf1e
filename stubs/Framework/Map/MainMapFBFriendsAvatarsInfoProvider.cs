// Replacement for the maker's map library: the Facebook friends' avatars on the main map.
using Synetro;
using System.Collections.Generic;

/// <summary>
/// Friends come from the game server client once signed in; sign-in never succeeds here, so the
/// list holds no one.
/// </summary>
public class MainMapFBFriendsAvatarsInfoProvider : MapAvatarController.IAvatarsInfoProvider
{
	readonly CloudClient cloudClient;

	readonly List<MapAvatarController.AvatarInfo> friends = new List<MapAvatarController.AvatarInfo>();

	public MainMapFBFriendsAvatarsInfoProvider(CloudClient cloudClient)
	{
		this.cloudClient = cloudClient;
	}

	/// <summary>
	/// Sets the friends shown (a signed-in client would hand in its friends and their levels).
	/// </summary>
	public void SetFriends(IEnumerable<MapAvatarController.AvatarInfo> avatars)
	{
		friends.Clear();
		friends.AddRange(avatars);
	}

	public List<MapAvatarController.AvatarInfo> GetAvatarsInfo()
	{
		return new List<MapAvatarController.AvatarInfo>(friends);
	}
}
