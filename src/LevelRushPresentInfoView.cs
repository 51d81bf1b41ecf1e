/*
 * Shows one level-rush reward: the first load parameter picks the reward, whose skin goes on the
 * skeleton, then one reward object per unit of each item is built under the flow layout, which is
 * then resized to their summed widths.
 */
using VelviNia.FeatureManager;
using UnityEngine;
using UnityEngine.UI;

using VelviNia.CommonUi;
using Spine.Unity;

public class LevelRushPresentInfoView : UIView {
	
	[Header("Level Rush Present Info View")]
	private int rewardIndex;

	[SerializeField]
	private UIFlowLayout flowLayout;

	[SerializeField]
	private SkeletonAnimation skeletonAnimation;

	private LevelRushManager Manager {
		get{
			return FeatureManager.GetFeatureHandler<LevelRushManager>();
		}
	}

	private LevelRushManagerProvider Provider {
		get {
			return Manager.Provider;
		}
	}

	protected override void ViewLoad(object[] parameters) {
		// The first parameter must be a boxed int and a valid reward index, or loading throws.
		this.rewardIndex = (int)parameters[0];
		LevelRushConfig.Reward reward = this.Manager.Config.LevelRushRewards[this.rewardIndex];
		skeletonAnimation.skeleton.SetSkin(Provider.GetSkinNameForReward(reward));
		float width = 0;
		foreach(ItemAmount item in reward.Items) {
			for(int i = 0; i < item.Amount; i++) {
				var rewardItem = this.Provider.GetRewardObject(item, this.flowLayout.transform);
				rewardItem.transform.localPosition += Vector3.back;
				width += rewardItem.GetElement().Size.x;
				// Unlimited lives get a single object whatever their amount.
				if(item.ItemId == ItemDatabase.UNLIMITED_LIVES) {
					break;
				}
			}
		}
		var size = this.flowLayout.GetElement().Size;
		size.x = width;
		this.flowLayout.GetElement().Size = size;
	}

	void Dismiss(UIEvent e) {
		Close(0);
	}
}
