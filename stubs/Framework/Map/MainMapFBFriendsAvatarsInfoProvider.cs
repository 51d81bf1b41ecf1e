// Replacement for the maker's map library: the Facebook friends' avatars on the main map.
using Synetro;
using System.Collections.Generic;

/// <summary>
/// Friends come from the game server client once signed in; sign-in never succeeds here, so the
/// list holds no one.
/// </summary>
public class MainMapFBFriendsAvatarsInfoProvider : MapAvatarController.IAvatarsInfoProvider
{
	public MainMapFBFriendsAvatarsInfoProvider(CloudClient cloudClient)
	{
	}

	public List<MapAvatarController.AvatarInfo> GetAvatarsInfo()
	{
		return new List<MapAvatarController.AvatarInfo>();
	}
}
