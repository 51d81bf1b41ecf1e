using System.Collections;
using System.Collections.Generic;
using Synetro;
using VelviNia.FeatureManager;
using VelviNia.FeatureManager.DataClasses;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;

namespace VelviNia.PuzzleGame.ThemeHunt
{
	/// <summary>
	/// The theme hunt: while the "ThemeHunt" feature runs, every main level won finds one of the
	/// hunt's hidden items. With all of them found, a map popup grants the rewards of ThemeHuntConfig
	/// through ItemDatabase and shows them in ThemeHuntRewardView. Once its time is up, a map popup
	/// ends it and shows its end (ThemeHuntEndedView). The progress is kept in the user settings
	/// (ThemeHuntManagerState).
	/// </summary>
	public class ThemeHuntManagerBase : FeatureTypeHandlerBase, MapPopupManager.IMapPopup
	{
		public const string FEATURE_TYPE = "ThemeHunt";

		public ThemeHuntManagerBase(GameEventManager gameEventManager) : base(FEATURE_TYPE)
		{
			gameEventManager.OnGameEvent += OnGameEvent;
			MapPopupManager.Instance.RegisterPopupObject(this);
		}

		public ThemeHuntConfig Config
		{
			get { return ConfigurationManager.Get<ThemeHuntConfig>(); }
		}

		private PersistableState State
		{
			get { return ManagerRepository.Get<UserSettingsManager>().ThemeHuntManagerState; }
		}

		private void Save()
		{
			ManagerRepository.Get<UserSettingsManager>().ThemeHuntManagerState = State;
		}

		public override bool CanActivateFeature(global::FeatureManager.FeatureScheduleInfo feature)
		{
			return Config.Enabled && MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber() >= Config.LevelRequired;
		}

		/// <summary>
		/// A new hunt starts with no items found.
		/// </summary>
		public override void OnFeatureActivated(ActivatedFeatureInstanceData data)
		{
			if (State.HuntId != data.Id)
			{
				State.HuntId = data.Id;
				State.CollectedItems = 0;
				State.RewardClaimed = false;
				Save();
			}
			base.OnFeatureActivated(data);
		}

		public int CollectedItems
		{
			get { return HasActiveFeature() && State.HuntId == GetActivatedFeature().Id ? State.CollectedItems : 0; }
		}

		public bool AllItemsCollected
		{
			get { return CollectedItems >= Config.TotalItems; }
		}

		private void OnGameEvent(GameEvent gameEvent)
		{
			if (gameEvent.type != GameEventType.LevelSolved || !HasActiveFeature() || SecondsLeft <= 0)
			{
				return;
			}
			// Only levels of the main map hide items.
			global::GameFlow.LevelFlowParameters data = gameEvent.context as global::GameFlow.LevelFlowParameters;
			if (data != null && data.levelType != global::GameFlow.LevelType.Normal && data.levelType != global::GameFlow.LevelType.Gate)
			{
				return;
			}
			CollectItem();
		}

		public void CollectItem()
		{
			if (AllItemsCollected || State.HuntId != GetActivatedFeature().Id)
			{
				return;
			}
			State.CollectedItems++;
			Save();
			global::Analytics.Instance.LogThemeHuntItemCollected(State.HuntId, Config.TotalItems, State.CollectedItems - 1);
		}

		public void TryShowPopup(int unlockedLevelIndex, MapPopupManager.PopupFlow popupFlow)
		{
			if (HasActiveFeature() && AllItemsCollected && !State.RewardClaimed)
			{
				popupFlow.AddPopup(ClaimReward());
			}
			if (HasActiveFeature() && SecondsLeft <= 0)
			{
				popupFlow.AddPopup(ShowEnd());
			}
		}

		/// <summary>
		/// The feature is deactivated before the ended view shows, so the end shows once and the next
		/// hunt can start.
		/// </summary>
		private IEnumerator ShowEnd()
		{
			int itemsLeft = System.Math.Max(0, Config.TotalItems - CollectedItems);
			global::FeatureManager.Instance.DeactivateFeature(this);
			yield return UIViewManager.Instance.ShowView<BeeBrilliant.ThemeHunt.Views.ThemeHuntEndedView>(itemsLeft).WaitForClose();
		}

		/// <summary>
		/// Marked claimed and granted before the view shows the rewards, so a reward is given once.
		/// </summary>
		public IEnumerator ClaimReward()
		{
			State.RewardClaimed = true;
			Save();
			List<ItemAmount> rewards = Config.Rewards ?? new List<ItemAmount>();
			SingletonAsset<ItemDatabase>.Instance.GiveItems(rewards, "ThemeHunt|Reward");
			Dictionary<string, int> rewardsToDisplay = new Dictionary<string, int>();
			foreach (ItemAmount item in rewards)
			{
				int amount;
				rewardsToDisplay.TryGetValue(item.ItemId, out amount);
				rewardsToDisplay[item.ItemId] = amount + item.Amount;
			}
			yield return UIViewManager.Instance.ShowView<ThemeHuntRewardView>(rewardsToDisplay).WaitForClose();
		}

		/// <summary>
		/// Saved theme hunt progress; the short JSON keys are the stored names.
		/// </summary>
		public class PersistableState
		{
			public PersistableState()
			{
				HuntId = string.Empty;
			}

			[JsonSerializable("hid")]
			public string HuntId { get; set; }

			[JsonSerializable("ci")]
			public int CollectedItems { get; set; }

			[JsonSerializable("rc")]
			public bool RewardClaimed { get; set; }

			/// <summary>
			/// For the same hunt the larger progress and a claim on either side win; another hunt's
			/// state is taken only when this one has none.
			/// </summary>
			public void MergeOtherIntoThis(PersistableState other)
			{
				if (other == null)
				{
					return;
				}
				if (other.HuntId == HuntId)
				{
					CollectedItems = System.Math.Max(CollectedItems, other.CollectedItems);
					RewardClaimed = RewardClaimed || other.RewardClaimed;
				}
				else if (string.IsNullOrEmpty(HuntId))
				{
					HuntId = other.HuntId;
					CollectedItems = other.CollectedItems;
					RewardClaimed = other.RewardClaimed;
				}
			}

			public bool DataEqual(PersistableState other)
			{
				return other != null && HuntId == other.HuntId && CollectedItems == other.CollectedItems && RewardClaimed == other.RewardClaimed;
			}
		}
	}
}
