// Replacement for the maker's map library: the marker that tells where on the map the player's avatar stands.
using UnityEngine;

public class PlayerAvatarMapLocation : MonoBehaviour
{
	MapAvatarController.IDataRetriever retriever;

	public int PlayerLevelIndex { get; private set; }

	public void Initialize(MapAvatarController.IDataRetriever dataRetriever)
	{
		retriever = dataRetriever;
		UpdatePlayerAvatar();
	}

	public void UpdatePlayerAvatar()
	{
		if (retriever == null)
		{
			return;
		}
		PlayerLevelIndex = retriever.GetFarthestUnlockedLevel;
	}
}
