using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level rush's objects on screen: the presents on the main map and the reward icons of the
/// present views.
/// </summary>
public class LevelRushManagerProvider
{
	private readonly List<LevelRushPresent> presents = new List<LevelRushPresent>();

	public string GetSkinNameForReward(LevelRushConfig.Reward reward)
	{
		if (!string.IsNullOrEmpty(reward.Skin))
		{
			return reward.Skin;
		}
		int index = LevelRushManager.Instance != null ? LevelRushManager.Instance.GetRewardIndex(reward) : 0;
		return "present_" + (index % 3 + 1);
	}

	/// <summary>
	/// One icon for the item under parent, with the item's sprite and amount.
	/// </summary>
	public LevelRushRewardItem GetRewardObject(ItemAmount item, Transform parent)
	{
		LevelRushRewardItem rewardItem = Object.Instantiate(Resources.Load<LevelRushRewardItem>("LevelRush/LevelRushRewardItem"));
		rewardItem.transform.parent = parent;
		rewardItem.transform.localPosition = Vector3.zero;
		rewardItem.gameObject.SetLayerRecursively(parent.gameObject.layer);
		rewardItem.gameObject.SetActive(true);

		bool unlimitedLives = item.ItemId == ItemDatabase.UNLIMITED_LIVES;
		rewardItem.sprite.SpriteName = SingletonAsset<ItemDatabase>.Instance.GetSpriteNameForItem(item);
		rewardItem.infinitySprite.gameObject.SetActive(unlimitedLives);
		rewardItem.label.text = unlimitedLives ? string.Empty : item.Amount.ToString();
		return rewardItem;
	}

	/// <summary>
	/// Puts a present on the map dot of a level, under the map's scroll root.
	/// </summary>
	public void SpawnPresent(MapView mapView, int rewardIndex, int levelIndex)
	{
		Vector3 position;
		if (!mapView.mapStreamer.TryGetDotPosition(levelIndex, out position))
		{
			return;
		}
		LevelRushPresent present = Object.Instantiate(Resources.Load<LevelRushPresent>("LevelRush/LevelRushPresent"));
		present.rewardIndex = rewardIndex;
		present.transform.parent = mapView.ScrollPanel.ScrollRoot;
		present.transform.position = position + Vector3.back;
		present.gameObject.SetLayerRecursively(mapView.gameObject.layer);
		present.gameObject.SetActive(true);
		presents.Add(present);
	}

	public void DestroyAllPresents()
	{
		foreach (LevelRushPresent present in presents)
		{
			if (present != null)
			{
				Object.Destroy(present.gameObject);
			}
		}
		presents.Clear();
	}
}
