// Replacement for the maker's map library: the avatars on a map (the player's on the farthest unlocked level, friends' on theirs).
using Synetro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapAvatarController : MonoBehaviour
{
	public interface IDataRetriever
	{
		Transform GetAvatarRoot { get; }

		int GetFarthestUnlockedLevel { get; }

		bool CanShowOtherAvatars { get; }

		List<IAvatarsInfoProvider> GetAvatarsList { get; }

		Vector3 GetDotPosition(int dotIndex);
	}

	/// <summary>
	/// A source of other players' avatars (e.g. friends).
	/// </summary>
	public interface IAvatarsInfoProvider
	{
		List<AvatarInfo> GetAvatarsInfo();
	}

	public class AvatarInfo
	{
		public CloudUser user;

		public int levelIndex;
	}

	public float avatarMoveDuration = 1f;

	IDataRetriever retriever;

	MapAvatar playerAvatar;

	UILabel playerLabel;

	readonly List<MapAvatar> otherAvatars = new List<MapAvatar>();

	public MapAvatar PlayerAvatar
	{
		get { return playerAvatar; }
	}

	public void Initialize(IDataRetriever dataRetriever, MapAvatarDataProvider dataProvider)
	{
		retriever = dataRetriever;
		if (playerAvatar == null)
		{
			GameObject avatarObject = new GameObject("PlayerAvatar");
			playerAvatar = avatarObject.AddComponent<MapAvatar>();
		}
		Transform root = retriever != null ? retriever.GetAvatarRoot : null;
		playerAvatar.transform.SetParent(root != null ? root : transform, false);
		playerAvatar.Initialize(dataProvider, null, dataRetriever as MapAvatar.IDataRetriever);
	}

	public void SetPlayerAvatarActive(bool active)
	{
		if (playerAvatar != null)
		{
			playerAvatar.gameObject.SetActive(active);
		}
	}

	public void UpdatePlayerAvatarPosition()
	{
		if (playerAvatar == null || retriever == null)
		{
			return;
		}
		playerAvatar.LevelIndex = retriever.GetFarthestUnlockedLevel;
		playerAvatar.transform.position = retriever.GetDotPosition(playerAvatar.LevelIndex);
		ShowPlayerLocation();
	}

	/// <summary>
	/// A label on the player's avatar names the dot it stands on ("You: Dot3").
	/// </summary>
	void ShowPlayerLocation()
	{
		if (playerLabel == null)
		{
			GameObject labelObject = new GameObject("Avatar");
			labelObject.transform.SetParent(playerAvatar.transform, false);
			playerLabel = labelObject.AddComponent<UILabel>();
		}
		playerLabel.text = "You: Dot" + playerAvatar.LevelIndex;
	}

	public IEnumerator MovePlayerAvatar(int fromIndex, int toIndex)
	{
		if (playerAvatar == null)
		{
			yield break;
		}
		yield return playerAvatar.MoveToLevel(fromIndex, toIndex, avatarMoveDuration);
		ShowPlayerLocation();
	}

	/// <summary>
	/// The others' avatars: one per player the providers list, while others may show.
	/// </summary>
	public void UpdateOtherAvatars()
	{
		foreach (MapAvatar avatar in otherAvatars)
		{
			if (avatar != null)
			{
				Destroy(avatar.gameObject);
			}
		}
		otherAvatars.Clear();
		if (retriever == null || !retriever.CanShowOtherAvatars || retriever.GetAvatarsList == null)
		{
			return;
		}
		foreach (IAvatarsInfoProvider provider in retriever.GetAvatarsList)
		{
			foreach (AvatarInfo info in provider.GetAvatarsInfo())
			{
				GameObject avatarObject = new GameObject("Avatar");
				avatarObject.transform.SetParent(retriever.GetAvatarRoot != null ? retriever.GetAvatarRoot : transform, false);
				MapAvatar avatar = avatarObject.AddComponent<MapAvatar>();
				avatar.Initialize(playerAvatar != null ? playerAvatar.DataProvider : null, info.user, retriever as MapAvatar.IDataRetriever);
				avatar.LevelIndex = info.levelIndex;
				avatar.transform.position = retriever.GetDotPosition(info.levelIndex);
				otherAvatars.Add(avatar);
			}
		}
	}

	public void UpdateAllAvatars()
	{
		UpdatePlayerAvatarPosition();
		if (playerAvatar != null)
		{
			playerAvatar.UpdatePortrait();
		}
		UpdateOtherAvatars();
	}
}
