// Replacement for the maker's map library: the marker of the player's place on the map; nothing is drawn, so it keeps nothing (the avatar's place is kept by MapAvatarController).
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
