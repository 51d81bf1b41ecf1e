// Replacement for the maker's map popup library: runs the popups the game's managers register, when the map opens, in the order and under the limits the configuration's PopupConfig gives.
using System;
using System.Collections;
using System.Collections.Generic;
using VelviNia.Foundation;

/// <summary>
/// Managers register themselves (RegisterPopupObject). When the map's startup sequence calls Run,
/// each registered popup is asked in turn (TryShowPopup) whether it wants to show, and queues its
/// coroutine in the PopupFlow; the queued popups then run one after the other. The config orders
/// the popups by class name, can switch some off, and caps how many show per run and per
/// session (a session starts with ConsumeNewSession).
/// </summary>
public class MapPopupManager
{
	readonly List<IMapPopup> popups = new List<IMapPopup>();

	int shownThisSession;

	public MapPopupManager()
	{
		popupResult = new PopupResult();
	}

	/// <summary>
	/// The one registered in the ManagerRepository; created and registered on first use.
	/// </summary>
	public static MapPopupManager Instance
	{
		get
		{
			MapPopupManager manager = ManagerRepository.Get<MapPopupManager>();
			if (manager == null)
			{
				manager = new MapPopupManager();
				ManagerRepository.Set(manager);
			}
			return manager;
		}
		set
		{
			ManagerRepository.Set(value);
		}
	}

	/// <summary>
	/// The result of the last Run.
	/// </summary>
	public PopupResult popupResult;

	public bool IsRunning { get; private set; }

	public void RegisterPopupObject(IMapPopup popup)
	{
		if (popup != null && !popups.Contains(popup))
		{
			popups.Add(popup);
		}
	}

	/// <summary>
	/// A new game session began: the per-session popup count starts again.
	/// </summary>
	public void ConsumeNewSession()
	{
		shownThisSession = 0;
	}

	/// <summary>
	/// Plays the provider's progress animation, then the popups that want to show.
	/// unlockedLevelIndex is the newly unlocked level's index, or -1 when the player did not
	/// progress (popups meant for a session start react to -1).
	/// </summary>
	public IEnumerator Run(IPopupManagerProvider provider, bool shouldShowLevelStartView, int unlockedLevelIndex)
	{
		IsRunning = true;
		popupResult = new PopupResult();
		PopupConfig config = (provider != null ? provider.PopupConfig : null) ?? new PopupConfig();

		if (provider != null)
		{
			yield return provider.AnimateProgress();
		}

		int shownThisRun = 0;
		foreach (IMapPopup popup in OrderedPopups(config))
		{
			if (config.MaxPopupsPerRun > 0 && shownThisRun >= config.MaxPopupsPerRun)
			{
				break;
			}
			if (config.MaxPopupsPerSession > 0 && shownThisSession >= config.MaxPopupsPerSession)
			{
				break;
			}
			PopupFlow flow = new PopupFlow();
			popup.TryShowPopup(unlockedLevelIndex, flow);
			if (flow.Count == 0)
			{
				continue;
			}
			shownThisRun++;
			shownThisSession++;
			foreach (IEnumerator routine in flow.Popups)
			{
				yield return routine;
			}
		}

		popupResult.AnyPopupsShowed = shownThisRun > 0;
		popupResult.shouldShowLevelStartView = shouldShowLevelStartView && !(config.SkipLevelStartViewAfterPopups && shownThisRun > 0);
		IsRunning = false;
	}

	/// <summary>
	/// Popups named in the config's order first, in that order; then the others in the order they
	/// registered. Disabled ones are left out.
	/// </summary>
	List<IMapPopup> OrderedPopups(PopupConfig config)
	{
		List<IMapPopup> ordered = new List<IMapPopup>();
		if (config.Order != null)
		{
			foreach (string name in config.Order)
			{
				foreach (IMapPopup popup in popups)
				{
					if (popup.GetType().Name == name && !ordered.Contains(popup))
					{
						ordered.Add(popup);
					}
				}
			}
		}
		foreach (IMapPopup popup in popups)
		{
			if (!ordered.Contains(popup))
			{
				ordered.Add(popup);
			}
		}
		if (config.Disabled != null)
		{
			ordered.RemoveAll(p => config.Disabled.Contains(p.GetType().Name));
		}
		return ordered;
	}

	public interface IMapPopup
	{
		void TryShowPopup(int unlockedLevelIndex, PopupFlow popupFlow);
	}

	public interface IPopupManagerProvider
	{
		IEnumerator AnimateProgress();

		PopupConfig PopupConfig { get; }
	}

	/// <summary>
	/// The popups one popup object queued during TryShowPopup.
	/// </summary>
	public class PopupFlow
	{
		readonly List<IEnumerator> queued = new List<IEnumerator>();

		public void AddPopup(IEnumerator popup)
		{
			if (popup != null)
			{
				queued.Add(popup);
			}
		}

		public int Count
		{
			get { return queued.Count; }
		}

		public IEnumerable<IEnumerator> Popups
		{
			get { return queued; }
		}
	}

	public class PopupResult
	{
		public bool AnyPopupsShowed;

		public bool shouldShowLevelStartView;
	}

	/// <summary>
	/// The configuration's "PopupConfig" section.
	/// </summary>
	public class PopupConfig
	{
		public PopupConfig()
		{
			Order = new List<string>();
			Disabled = new List<string>();
		}

		/// <summary>
		/// Class names of popups (e.g. "DailyQuestManager"), in the order they are offered.
		/// </summary>
		[JsonSerializable("Order", typeof(string))]
		public List<string> Order { get; set; }

		/// <summary>
		/// Class names of popups that never show.
		/// </summary>
		[JsonSerializable("Disabled", typeof(string))]
		public List<string> Disabled { get; set; }

		/// <summary>
		/// At most this many popups each time the map opens; 0 for no limit.
		/// </summary>
		[JsonSerializable("MaxPopupsPerRun")]
		public int MaxPopupsPerRun { get; set; }

		/// <summary>
		/// At most this many popups each game session; 0 for no limit.
		/// </summary>
		[JsonSerializable("MaxPopupsPerSession")]
		public int MaxPopupsPerSession { get; set; }

		/// <summary>
		/// When a popup showed, the level start view that would follow is not opened.
		/// </summary>
		[JsonSerializable("SkipLevelStartViewAfterPopups")]
		public bool SkipLevelStartViewAfterPopups { get; set; }
	}
}
