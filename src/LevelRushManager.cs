using System.Collections;
using System.Collections.Generic;
using Synetro;
using VelviNia.FeatureManager;
using VelviNia.FeatureManager.DataClasses;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;

/// <summary>
/// Level rush: while the "LevelRush" feature runs, presents stand on main map dots a number of
/// levels ahead of the player's start; the map shows them, and reaching a present's level wins it
/// (a map popup grants the items through ItemDatabase and shows LevelRushRewardView).
/// </summary>
public class LevelRushManager : FeatureTypeHandlerBase, MapPopupManager.IMapPopup
{
	public const string FEATURE_TYPE = "LevelRush";

	public LevelRushManager() : base(FEATURE_TYPE)
	{
		Provider = new LevelRushManagerProvider();
		Instance = this;
		MapPopupManager.Instance.RegisterPopupObject(this);
	}

	public static LevelRushManager Instance { get; private set; }

	public LevelRushManagerProvider Provider { get; private set; }

	public LevelRushConfig Config
	{
		get { return ConfigurationManager.Get<LevelRushConfig>(); }
	}

	private InstanceCustomData CustomData
	{
		get { return GetFeatureInstanceCustomData<InstanceCustomData, FeatureTypeCustomData, FeatureTypeCustomData>(); }
	}

	public override bool CanActivateFeature(FeatureManager.FeatureScheduleInfo feature)
	{
		return Config.Enabled && MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber() >= Config.LevelRequired;
	}

	/// <summary>
	/// The rush counts from the farthest completed main level at its start.
	/// </summary>
	public override void OnFeatureActivated(ActivatedFeatureInstanceData data)
	{
		InstanceCustomData customData = CustomData;
		if (customData != null)
		{
			customData.startLevel = MainProgressionManager.Instance.GetFarthestCompletedLevelProxy().Index;
			SaveFeatureState();
		}
		base.OnFeatureActivated(data);
	}

	public int GetRewardIndex(LevelRushConfig.Reward reward)
	{
		return Config.LevelRushRewards.IndexOf(reward);
	}

	/// <summary>
	/// Main level index whose completion wins the reward.
	/// </summary>
	public int GetRewardLevelIndex(int rewardIndex)
	{
		InstanceCustomData customData = CustomData;
		int start = customData != null ? customData.startLevel : -1;
		return start + Config.LevelRushRewards[rewardIndex].LevelsToComplete;
	}

	public bool IsRewardClaimed(int rewardIndex)
	{
		InstanceCustomData customData = CustomData;
		return customData != null && customData.claimedRewards.Contains(rewardIndex);
	}

	/// <summary>
	/// Places the unclaimed presents on the main map while the rush runs.
	/// </summary>
	public void SpawnPresentsIfNeeded()
	{
		if (!HasActiveFeature() || SecondsLeft <= 0)
		{
			return;
		}
		MapView mapView = UIViewManager.Instance.FindView<MapView>();
		if (mapView == null)
		{
			return;
		}
		for (int i = 0; i < Config.LevelRushRewards.Count; i++)
		{
			if (!IsRewardClaimed(i))
			{
				Provider.SpawnPresent(mapView, i, GetRewardLevelIndex(i));
			}
		}
	}

	#region MapPopup
	public void TryShowPopup(int unlockedLevelIndex, MapPopupManager.PopupFlow popupFlow)
	{
		if (!HasActiveFeature())
		{
			return;
		}
		int farthestCompleted = MainProgressionManager.Instance.GetFarthestCompletedLevelProxy().Index;
		for (int i = 0; i < Config.LevelRushRewards.Count; i++)
		{
			if (!IsRewardClaimed(i) && farthestCompleted >= GetRewardLevelIndex(i))
			{
				popupFlow.AddPopup(ClaimReward(i));
			}
		}
	}

	/// <summary>
	/// The reward is marked claimed and its items granted before the view shows them.
	/// </summary>
	private IEnumerator ClaimReward(int rewardIndex)
	{
		if (IsRewardClaimed(rewardIndex))
		{
			yield break;
		}
		LevelRushConfig.Reward reward = Config.LevelRushRewards[rewardIndex];
		CustomData.claimedRewards.Add(rewardIndex);
		SaveFeatureState();
		SingletonAsset<ItemDatabase>.Instance.GiveItems(reward.Items, "LevelRush|Reward");
		yield return UIViewManager.Instance.ShowView<LevelRushRewardView>(reward).WaitForClose();
	}
	#endregion

	/// <summary>
	/// Saved with the activated rush: where it began and the rewards already won.
	/// </summary>
	public class InstanceCustomData
	{
		public InstanceCustomData()
		{
			startLevel = -1;
			claimedRewards = new List<int>();
		}

		[JsonSerializable("sl")]
		public int startLevel { get; set; }

		[JsonSerializable("cr", typeof(int))]
		public List<int> claimedRewards { get; set; }
	}
}
