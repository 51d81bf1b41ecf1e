using System;
using System.Collections;
using System.Collections.Generic;
using Synetro;
using VelviNia.FeatureManager;
using VelviNia.FeatureManager.DataClasses;
using VelviNia.Foundation;
using VelviNia.PuzzleGame.MainLevels;

/// <summary>
/// The treasure hunt: a timed feature with its own map of levels ("TreasureHunt") ending in a chest.
/// It runs when the schedule has a "TreasureHunt" feature and TreasureHuntConfig enables it; on
/// the main map it invites the player once to the hunt's map. Winning the last level opens the
/// chest, whose items are granted through ItemDatabase.
/// </summary>
public class TreasureHuntManager : FeatureTypeHandlerBase, MapPopupManager.IMapPopup
{
	public const string FEATURE_TYPE = "TreasureHunt";

	public readonly TreasureHuntManagerProvider provider;

	/// <summary>
	/// Without arguments the default screens and the registered game event manager are used.
	/// </summary>
	public TreasureHuntManager(TreasureHuntManagerProvider provider = null, GameEventManager gameEventManager = null) : base(FEATURE_TYPE)
	{
		this.provider = provider ?? new TreasureHuntManagerProvider();
		MapPopupManager.Instance.RegisterPopupObject(this);
		(gameEventManager ?? ManagerRepository.Get<GameEventManager>()).OnGameEvent += HandleGameEvent;
	}

	/// <summary>
	/// A solved hunt level moves the hunt on.
	/// </summary>
	private void HandleGameEvent(GameEvent e)
	{
		GameFlow.LevelFlowParameters data = e.context as GameFlow.LevelFlowParameters;
		if (e.type == GameEventType.LevelSolved && data != null && data.levelType == GameFlow.LevelType.TreasureHunt)
		{
			LevelCompleted(data.levelProxy);
		}
	}

	public TreasureHuntConfig Config
	{
		get { return ConfigurationManager.Get<TreasureHuntConfig>(); }
	}

	private TreasureHuntInstanceCustomData CustomData
	{
		get { return GetFeatureInstanceCustomData<TreasureHuntInstanceCustomData, TreasureHuntMetaData, FeatureTypeCustomData>(); }
	}

	private LevelDatabase LevelDatabase
	{
		get { return ManagerRepository.Get<LevelDatabaseCollection>().GetLevelDatabase<TreasureHuntLevelDatabase>((MapIdentifier)"TreasureHunt"); }
	}

	public override bool CanActivateFeature(FeatureManager.FeatureScheduleInfo feature)
	{
		return Config.Enabled && MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber() >= Config.LevelRequired;
	}

	/// <summary>
	/// Index of the farthest hunt level won; -1 before the first.
	/// </summary>
	public int FarthestCompletedLevel
	{
		get
		{
			TreasureHuntInstanceCustomData data = CustomData;
			return data != null ? data.farthestCompletedLevel : -1;
		}
	}

	public LevelProxy GetNextLevel
	{
		get
		{
			int last = LevelDatabase.NumberOfAvailableLevels - 1;
			return LevelDatabase.GetLevel(Math.Max(0, Math.Min(FarthestCompletedLevel + 1, last)));
		}
	}

	/// <summary>
	/// Records a won hunt level; only a level after the farthest one moves the hunt on.
	/// </summary>
	public void LevelCompleted(LevelProxy levelProxy)
	{
		TreasureHuntInstanceCustomData data = CustomData;
		if (data != null && levelProxy.Index > data.farthestCompletedLevel)
		{
			data.farthestCompletedLevel = levelProxy.Index;
			Save();
		}
	}

	public void Save()
	{
		SaveFeatureState();
	}

	/// <summary>
	/// Grants the chest's items, then shows them in the reward view.
	/// </summary>
	public IEnumerator ClaimReward()
	{
		List<ItemAmount> items = Config.RewardItems ?? new List<ItemAmount>();
		SingletonAsset<ItemDatabase>.Instance.GiveItems(items, "TreasureHunt|Reward");
		yield return provider.ShowRewardView(items);
	}

	public string GetTimeLeftAsText()
	{
		int seconds = SecondsLeft;
		if (seconds <= 0)
		{
			return L.Get("Ended");
		}
		TimeSpan left = TimeSpan.FromSeconds(seconds);
		if (left.TotalHours > 24)
		{
			return left.Days == 1 ? L._("1 day") : left.Days + L._(" days");
		}
		return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)left.TotalHours, left.Minutes, left.Seconds);
	}

	#region MapPopup
	public void TryShowPopup(int unlockedLevelIndex, MapPopupManager.PopupFlow popupFlow)
	{
		TreasureHuntInstanceCustomData data = CustomData;
		if (data != null && !data.startShown && SecondsLeft > 0)
		{
			popupFlow.AddPopup(ShowStartPopup());
		}
	}

	private IEnumerator ShowStartPopup()
	{
		CustomData.startShown = true;
		Save();
		var vs = UIViewManager.Instance.ShowView<MessageBoxView>(L.Get("Treasure Hunt"), L.Get("A treasure hunt has begun! Win its levels to reach the chest."), L.Get("Play"), L.Get("Later"));
		yield return vs.WaitForClose();
		if (vs.ClosingResult == MessageBoxView.Result.Yes)
		{
			TransitionAnimation.TransitionToView<TreasureHuntMapView>();
		}
	}
	#endregion

	/// <summary>
	/// Treasure hunt settings from the JSON key "TreasureHuntConfig".
	/// </summary>
	public class TreasureHuntConfig
	{
		public TreasureHuntConfig()
		{
			LevelRequired = 10;
			RewardItems = new List<ItemAmount>();
		}

		[JsonSerializable("Enabled")]
		public bool Enabled { get; set; }

		/// <summary>
		/// Human number of the main level the player must have unlocked.
		/// </summary>
		[JsonSerializable("LevelRequired")]
		public int LevelRequired { get; set; }

		[JsonSerializable("RewardItems", typeof(ItemAmount))]
		public List<ItemAmount> RewardItems { get; set; }
	}
}
