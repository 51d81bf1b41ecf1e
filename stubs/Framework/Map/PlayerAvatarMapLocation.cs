// Replacement for the maker's map library: the marker that points the player at the avatar's place off screen; nothing is drawn, so it has no state (the avatar's place is kept by MapAvatarController).
using UnityEngine;

public class PlayerAvatarMapLocation : MonoBehaviour
{
	public void Initialize(MapAvatarController.IDataRetriever dataRetriever)
	{
	}

	public void UpdatePlayerAvatar()
	{
	}
}
