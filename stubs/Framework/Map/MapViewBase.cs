// Replacement for the maker's map library: the base of the game's map screens (dots from a level database, avatars, button view, startup sequence, map popups).
using System;
using System.Collections;
using Fibers;
using UnityEngine;

/// <summary>
/// A map screen. ViewLoad reads a MapViewInitData (which level to open or focus, the type of the
/// level just played, whether the player progressed). ViewWillAppear builds the dots of the map
/// whose database holds the view's FarthestUnlockedLevel, places the avatars and shows the button
/// view; ViewDidAppear runs the subclass's StartupSequence. A tapped dot goes to
/// HandleScrollPanelClicked (ClickDot(levelId) does the same for a given level).
/// </summary>
public abstract class MapViewBase : UIView
{
	/// <summary>
	/// What the map opens with.
	/// </summary>
	public class MapViewInitData
	{
		public LevelProxy levelToShowAtStartup;

		public LevelProxy levelToFocus;

		public string lastLevelPlayedType;

		public bool didProgress;

		public MapViewInitData(LevelProxy levelToShowAtStartup, LevelProxy levelToFocus, string lastLevelPlayedType, bool didProgress)
		{
			this.levelToShowAtStartup = levelToShowAtStartup;
			this.levelToFocus = levelToFocus;
			this.lastLevelPlayedType = lastLevelPlayedType ?? string.Empty;
			this.didProgress = didProgress;
		}
	}

	/// <summary>
	/// The map's button view (shown beside the map): hidden during the first-time steps.
	/// </summary>
	public class MapButtons
	{
		public UIViewManager.UIViewState State { get; private set; }

		public MapButtons(UIViewManager.UIViewState state)
		{
			State = state;
		}

		public UIView View
		{
			get { return State != null ? State.View : null; }
		}

		public void HideUI()
		{
			if (View != null)
			{
				View.gameObject.SetActive(false);
			}
		}

		public IEnumerator ShowUI()
		{
			if (View != null)
			{
				View.gameObject.SetActive(true);
			}
			yield break;
		}
	}

	/// <summary>
	/// The map screen open now (the last one shown), or null.
	/// </summary>
	public static MapViewBase Current { get; private set; }

	public MapStreamer mapStreamer;

	[SerializeField]
	protected MapAvatarController mapAvatarController;

	protected LevelProxy levelToShowAtStartup = LevelProxy.Invalid;

	protected LevelProxy levelToFocus = LevelProxy.Invalid;

	protected string lastLevelPlayedType = string.Empty;

	protected bool didProgress;

	/// <summary>
	/// Every level of the map is completed (set as the map appears).
	/// </summary>
	protected bool allLevelsCompleted;

	protected Fiber startupSequenceFiber = new Fiber();

	public MapButtons ButtonView { get; private set; }

	public MapScrollPanel ScrollPanel
	{
		get { return EnsureStreamer().ScrollPanel; }
	}

	/// <summary>
	/// The registered collection (a new one when none is registered).
	/// </summary>
	protected virtual LevelDatabaseCollection LevelDatabaseCollection
	{
		get { return Registered<LevelDatabaseCollection>() ?? new LevelDatabaseCollection(); }
	}

	/// <summary>
	/// The registered collection (none: every map gets default settings).
	/// </summary>
	protected virtual MapStreamerCollection MapStreamerCollection
	{
		get { return Registered<MapStreamerCollection>(); }
	}

	static T Registered<T>() where T : class
	{
		try
		{
			return VelviNia.Foundation.ManagerRepository.Get<T>();
		}
		catch (Exception)
		{
			return null;
		}
	}

	protected abstract IEnumerator StartupSequence();

	protected abstract bool LastPlayedLevelBelongsToCurrentMap();

	protected abstract MapStreamer.IDataProvider GetMapStreamerDataProvider { get; }

	protected abstract void SubscribeToFriendsAndSettingsSynced(Action callback);

	protected abstract void UnsubscribeToFriendsAndSettingsSynced(Action callback);

	protected abstract void SubscribeToVIPStateChange(Action<bool> callback);

	protected abstract void UnsubscribeToVIPStateChange(Action<bool> callback);

	protected abstract void HandleScrollPanelClicked(MapDotBase mapDot);

	protected abstract UIViewManager.UIViewState ShowNoMoreLivesView();

	protected abstract MapAvatarController.IDataRetriever GetMapAvatarDataRetriever();

	protected abstract UIViewManager.UIViewState ShowMapButtonView();

	protected abstract LevelProxy FarthestUnlockedLevel { get; }

	protected abstract LevelProxy FarthestCompletedLevel { get; }

	protected virtual void OnAndroidBackButton()
	{
	}

	protected virtual void OnApplicationWillEnterForeground()
	{
	}

	protected virtual void OnFacebookLoginSync()
	{
	}

	protected virtual void OnUpdate()
	{
	}

	protected virtual IEnumerator ShowCrossPromotionView()
	{
		yield break;
	}

	/// <summary>
	/// The level database of this map: the one the view's farthest unlocked (or completed) level
	/// belongs to.
	/// </summary>
	public LevelDatabase MapDatabase
	{
		get
		{
			LevelProxy level = FarthestUnlockedLevel;
			if (level.RootDatabase == null)
			{
				level = FarthestCompletedLevel;
			}
			return level.RootDatabase;
		}
	}

	protected override void ViewLoad(object[] parameters)
	{
		base.ViewLoad(parameters);
		if (parameters != null)
		{
			foreach (object parameter in parameters)
			{
				MapViewInitData data = parameter as MapViewInitData;
				if (data != null)
				{
					levelToShowAtStartup = data.levelToShowAtStartup;
					levelToFocus = data.levelToFocus;
					lastLevelPlayedType = data.lastLevelPlayedType;
					didProgress = data.didProgress;
				}
			}
		}
		EnsureStreamer();
		if (mapAvatarController == null)
		{
			mapAvatarController = new GameObject("MapAvatarController").AddComponent<MapAvatarController>();
			mapAvatarController.transform.SetParent(transform, false);
		}
		mapAvatarController.gameObject.SetActive(true);
	}

	MapStreamer EnsureStreamer()
	{
		if (mapStreamer == null)
		{
			GameObject streamerObject = new GameObject("MapStreamer");
			streamerObject.transform.SetParent(transform, false);
			mapStreamer = streamerObject.AddComponent<MapStreamer>();
		}
		mapStreamer.gameObject.SetActive(true);
		return mapStreamer;
	}

	protected override void ViewWillAppear()
	{
		base.ViewWillAppear();
		Current = this;
		LevelDatabase database = MapDatabase;
		allLevelsCompleted = AllLevelsCompleted(database);
		if (database != null)
		{
			MapSettings settings = MapStreamerCollection != null ? MapStreamerCollection.GetSettings(database.Identifier, database) : new MapSettings { levelDatabase = database };
			mapStreamer.OnDotClicked = HandleScrollPanelClicked;
			mapStreamer.Build(settings, GetMapStreamerDataProvider);
		}
		MapAvatarController.IDataRetriever retriever = GetMapAvatarDataRetriever();
		mapAvatarController.Initialize(retriever, retriever as Synetro.MapAvatarDataProvider);
		UIViewManager.UIViewState buttons = ShowMapButtonView();
		ButtonView = new MapButtons(buttons);
		SubscribeToFriendsAndSettingsSynced(UpdateOtherAvatars);
		SubscribeToVIPStateChange(VipStateChanged);
		VelviNia.PuzzleGame.MainLevels.MainProgressionManager.Instance.Saved += UpdateDots;
		RefocusCamera();
		UpdateAll();
		// The avatar of a player who progressed stands on the level just left until the startup
		// sequence walks it on.
		MapDotBase previousDot = didProgress && levelToFocus.IsValid ? mapStreamer.GetDot(DotIndexOf(levelToFocus) - 1) : null;
		if (previousDot != null && mapAvatarController.PlayerAvatar != null)
		{
			mapAvatarController.PlayerAvatar.transform.position = previousDot.transform.position;
		}
	}

	protected override void ViewDidAppear()
	{
		base.ViewDidAppear();
		RunStartupSequence();
	}

	protected override void ViewWillDisappear()
	{
		base.ViewWillDisappear();
		UnsubscribeToFriendsAndSettingsSynced(UpdateOtherAvatars);
		UnsubscribeToVIPStateChange(VipStateChanged);
		VelviNia.PuzzleGame.MainLevels.MainProgressionManager.Instance.Saved -= UpdateDots;
		startupSequenceFiber.Terminate();
		if (ButtonView != null && ButtonView.View != null)
		{
			ButtonView.View.Close(0);
		}
		if (Current == this)
		{
			Current = null;
		}
	}

	static bool AllLevelsCompleted(LevelDatabase database)
	{
		if (database == null || database.NumberOfAvailableLevels == 0)
		{
			return false;
		}
		for (int i = 0; i < database.NumberOfAvailableLevels; i++)
		{
			if (!new LevelProxy(database, i).IsCompleted)
			{
				return false;
			}
		}
		return true;
	}

	protected void RunStartupSequence()
	{
		startupSequenceFiber.Start(StartupSequence());
	}

	void Update()
	{
		// The map's own button view over it counts as the map.
		UIView buttons = ButtonView != null ? ButtonView.View : null;
		int layer = buttons != null && UIViewManager.Instance.TopView == buttons ? buttons.gameObject.layer : gameObject.layer;
		if (UIViewManager.Instance.IsEscapeKeyDownAndAvailable(layer))
		{
			OnAndroidBackButton();
		}
		OnUpdate();
	}

	void OnApplicationPause(bool paused)
	{
		if (!paused)
		{
			OnApplicationWillEnterForeground();
		}
	}

	/// <summary>
	/// Taps the dot of this level, as the player's finger would.
	/// </summary>
	public void ClickDot(int levelId)
	{
		MapDotBase dot = mapStreamer != null ? mapStreamer.GetDot(levelId) : null;
		if (dot != null)
		{
			HandleScrollPanelClicked(dot);
		}
	}

	/// <summary>
	/// A tap on a dot: the event's payload is the level id, or else the sender is (or holds) the
	/// dot ("tap DotClicked Dot3").
	/// </summary>
	protected void DotClicked(UIEvent e)
	{
		if (e.payload != null)
		{
			ClickDot(Convert.ToInt32(e.payload));
			return;
		}
		MapDotBase dot = e.sender != null ? e.sender.GetComponentInChildren<MapDotBase>() : null;
		if (dot != null)
		{
			HandleScrollPanelClicked(dot);
		}
	}

	public virtual void UpdateAll()
	{
		UpdateDots();
		if (mapAvatarController != null)
		{
			mapAvatarController.UpdateAllAvatars();
		}
	}

	public void UpdateDots()
	{
		if (mapStreamer != null)
		{
			mapStreamer.UpdateDots();
		}
	}

	protected void UpdateOtherAvatars()
	{
		if (mapAvatarController != null)
		{
			mapAvatarController.UpdateOtherAvatars();
		}
	}

	protected void UpdateAllAvatars()
	{
		if (mapAvatarController != null)
		{
			mapAvatarController.UpdateAllAvatars();
		}
	}

	void VipStateChanged(bool isVip)
	{
		if (mapAvatarController != null && mapAvatarController.PlayerAvatar != null)
		{
			mapAvatarController.PlayerAvatar.SetVIP(isVip);
		}
	}

	/// <summary>
	/// Scrolls to the level to focus, or else to the farthest unlocked level.
	/// </summary>
	public void RefocusCamera()
	{
		LevelProxy target = levelToFocus.IsValid ? levelToFocus : FarthestUnlockedLevel;
		if (target.IsValid && mapStreamer != null)
		{
			mapStreamer.FocusCameraOnLevel(DotIndexOf(target));
		}
	}

	/// <summary>
	/// Scrolls to a level over the given time, along the curve (straight without one).
	/// </summary>
	public IEnumerator FocusOnLevel(int levelIndex, float duration, AnimationCurve curve)
	{
		MapScrollPanel panel = ScrollPanel;
		Vector2 from = panel.Scroll;
		Vector2 to = mapStreamer.GetScrollForLevel(levelIndex);
		float time = 0f;
		while (time < duration)
		{
			time += Time.deltaTime;
			float t = Mathf.Clamp01(time / duration);
			panel.SetScroll(Vector2.Lerp(from, to, curve != null ? curve.Evaluate(t) : t));
			yield return null;
		}
		panel.SetScroll(to);
	}

	/// <summary>
	/// Walks the player's avatar from one level's dot to another's, scrolling along.
	/// </summary>
	protected IEnumerator MovePlayerAvatar(LevelProxy from, LevelProxy to)
	{
		if (!to.IsValid)
		{
			yield break;
		}
		int toIndex = DotIndexOf(to);
		int fromIndex = from.IsValid ? DotIndexOf(from) : toIndex;
		yield return FocusOnLevel(toIndex, 0.3f, null);
		yield return mapAvatarController.MovePlayerAvatar(fromIndex, toIndex);
		UpdateDots();
	}

	static int DotIndexOf(LevelProxy level)
	{
		return level.RootDatabase != null ? level.RootDatabase.GetDotIndex(level) : -1;
	}

	public IEnumerator MoveAvatarToFarthestUnlockedLevel()
	{
		LevelProxy target = FarthestUnlockedLevel;
		yield return MovePlayerAvatar(target.PreviousLevel, target);
	}

	/// <summary>
	/// The out-of-lives flow: the no-more-lives view, then the cross promotion.
	/// </summary>
	protected IEnumerator HandleOutOfLives()
	{
		UIViewManager.UIViewState state = ShowNoMoreLivesView();
		if (state != null)
		{
			yield return state.WaitForClose();
		}
		yield return ShowCrossPromotionView();
	}
}
