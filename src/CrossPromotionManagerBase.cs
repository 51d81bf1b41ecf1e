/*
 * Picks, downloads and shows cross-promotion ads for other games, and feeds the same server
 * configuration into a hub of game icons and into local banners. A new configuration or asset
 * bundle list starts a verification coroutine that filters entries by level, bundle availability
 * and install state, sorts them by priority, test-loads each bundle, and keeps one promotion
 * loaded, rotating once its view count reaches the entry's limit. The chosen ID and view count
 * persist in player prefs. Clicks from views, banners and the hub share one coroutine that
 * launches an installed game or tracks the click and opens its store page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using Opencoding.CommandHandlerSystem;
using PuzzleGame;
using VelviNia.RuntimeTools;
using UnityEngine;

public abstract class CrossPromotionManagerBase : SingleInstance<CrossPromotionManagerBase>
{
	/// <summary>
	/// Runtime state for one configured entry while it is a candidate. For ID "AB_Winter" the
	/// bundle key is "ViewAB_WinterAd", the view asset "AB_WinterAdView" and the button asset
	/// "ButtonAB_WinterAd".
	/// </summary>
	protected class CrossPromotion
	{
		public CrossPromotionEntryConfig entry;

		public bool isInstalled;

		/// <summary>
		/// Set after a view closes, or when a persisted view count above zero is restored for this
		/// promotion.
		/// </summary>
		public bool wasViewShown;

		public string url;

		/// <summary>
		/// True only after a bundle load found the view component; candidates failing this are
		/// dropped.
		/// </summary>
		public bool isVerified;

		public UIView view;

		public GameObject button;

		public string ViewName => entry.ID + "AdView";

		public string ButtonName => "Button" + entry.ID + "Ad";
	}

	/// <summary>
	/// Supplies banner textures to the ad manager, one per game prefix (the ID part before the
	/// first '_').
	/// </summary>
	public class CrossPromoLocalBanner : AdManagerBase.ILocalBanner
	{
		public struct CrossPromoBannerInfo
		{
			public string texturePath;

			public CrossPromotionEntryConfig config;
		}

		/// <summary>
		/// Remembered by GetTexturePath so that OnBannerClicked reports the entry whose texture was
		/// handed out.
		/// </summary>
		private CrossPromoBannerInfo activeCrossPromo;

		private CrossPromotionManagerBase crossPromotionManagerBase;

		private List<CrossPromoBannerInfo> bannerInfoList = new List<CrossPromoBannerInfo>();

		/// <summary>
		/// Prefixes already turned into banner info; kept across calls so repeated
		/// TryGetLocalBanner calls do not add duplicates.
		/// </summary>
		private List<string> loadedBanners = new List<string>();

		public CrossPromoLocalBanner(CrossPromotionManagerBase crossPromotionManagerBase)
		{
			this.crossPromotionManagerBase = crossPromotionManagerBase;
		}

		public string GetTexturePath()
		{
			activeCrossPromo = bannerInfoList.GetRandom();
			return activeCrossPromo.texturePath;
		}

		public void OnBannerClicked()
		{
			crossPromotionManagerBase.CrossPromotionClicked(activeCrossPromo.config, AdGroupContext.Banner);
		}

		public AdManagerBase.ILocalBanner TryGetLocalBanner()
		{
			foreach (CrossPromotionEntryConfig crossPromotionEntry in crossPromotionManagerBase.Config.CrossPromotionEntries)
			{
				if (!crossPromotionEntry.IsActive)
				{
					continue;
				}
				// IDs without '_' have no game prefix and are skipped. For "AB_Winter" and
				// "AB_Summer" only the first produces a banner, with path
				// "Banners/Images/AB/AB_Normal" or "AB_Large" on tablets.
				string[] idParts = crossPromotionEntry.ID.Split('_');
				if (idParts.Length <= 1)
				{
					continue;
				}
				string gamePrefix = idParts[0];
				if (loadedBanners.Contains(gamePrefix))
				{
					continue;
				}
				string imageSize = (SystemInfoHelper.IsTablet() ? "Large" : "Normal");
				CrossPromoBannerInfo item = new CrossPromoBannerInfo
				{
					texturePath = $"Banners/Images/{gamePrefix}/{gamePrefix}_{imageSize}",
					config = crossPromotionEntry
				};
				bannerInfoList.Add(item);
				loadedBanners.Add(gamePrefix);
			}
			// Returns itself as the banner source only if at least one banner has been collected,
			// now or on an earlier call.
			if (bannerInfoList.Count > 0)
			{
				return this;
			}
			return null;
		}
	}

	public class CrossPromotionManagerCommandHandler : BaseCommandHandler
	{
		[CommandHandler(Name = "CrossPromotion.PrintAllCrossPromotions", Description = "Prints out all cross promotions on the client available to be shown")]
		private static void PrintAllCrossPromotions()
		{
			List<CrossPromotion> promotions = Instance.promotionsToHandle;
			if (promotions == null || promotions.Count == 0)
			{
				return;
			}
			int count = 0;
			foreach (CrossPromotion item in promotions)
			{
				count++;
			}
		}

		[CommandHandler(Name = "CrossPromotion.PrintCurrentPromotionViews", Description = "Prints out the number of views for the current cross promotion")]
		private static void PrintCurrentPromotionViews()
		{
		}

		[CommandHandler(Name = "CrossPromotion.SetCrossPromotionViews", Description = "Sets the number of views for the current promotion")]
		private static void SetCrossPromotionViews(int views = 0)
		{
			Instance.currentPromotionViews = views;
			// Persisting here makes the next restore in WaitForSelectPromotion use this count when
			// the saved ID still matches.
			SynetroPlayerPrefs.SetInt(LAST_PROMOTION_VIEWS_KEY, Instance.currentPromotionViews);
		}

		[CommandHandler(Name = "CrossPromotion.SelectPromotion", Description = "Select a cross promotion to be shown")]
		private static void SelectPromotion(int index = 0)
		{
			List<CrossPromotion> promotions = Instance.promotionsToHandle;
			// Out-of-range indexes are ignored. A valid pick resets the view count to zero and is
			// persisted as the last promotion.
			if (promotions != null && promotions.Count != 0 && index >= 0 && index < promotions.Count)
			{
				Instance.currentPromotion = promotions[index];
				Instance.currentPromotionViews = 0;
				Instance.currentPromotionButton = Instance.currentPromotion.button;
				SynetroPlayerPrefs.SetString(LAST_PROMOTION_ID_KEY, Instance.currentPromotion.entry.ID);
				SynetroPlayerPrefs.SetInt(LAST_PROMOTION_VIEWS_KEY, Instance.currentPromotionViews);
			}
		}
	}

	/// <summary>
	/// Subtracted from the configured level requirement: with LevelNrRequired 10, a farthest
	/// unlocked level of 8 or more passes.
	/// </summary>
	protected const int REQUIRED_LEVEL_THRESHOLD = 2;

	protected const string LAST_PROMOTION_ID_KEY = "CrossPromotionManagerLastPromotionID";

	protected const string LAST_PROMOTION_VIEWS_KEY = "CrossPromotionManagerLastPromotionViews";

	public const string CLICK_TRACKER_URL = "https://app.adjust.com/{0}?campaign={1}&adgroup={2}&creative={3}&{4}={5}&s2s=1";

	public const string IMPRESSION_URL = "https://view.adjust.com/impression/{0}?campaign={1}&adgroup={2}&creative={3}&{4}={5}";

	public const string DEFAULT_CREATIVE_NAME = "Vanilla";

	public const string PREFS_GAMES_CLICKED_IN_SYNETRO_HUB = "PREFS_GAMES_CLICKED_IN_SYNETRO_HUB";

	private bool isSelectingPromotion;

	protected CrossPromotion currentPromotion;

	protected GameObject currentPromotionButton;

	/// <summary>
	/// Counts automatic (not user-activated) shows of the current promotion; compared with the
	/// entry's MaxViews to decide rotation.
	/// </summary>
	protected int currentPromotionViews;

	protected readonly UIViewManager uiViewManager;

	private SynetroHubIconLocationDatabase synetroHubIconLocationDatabase;

	private bool isCheckingPromotions;

	private List<CrossPromotion> promotionsToHandle = new List<CrossPromotion>();

	/// <summary>
	/// Held in a field so the using block in LoadAssetBundle disposes each download after it
	/// finishes.
	/// </summary>
	private WWW downloader;

	/// <summary>
	/// Runs the verification coroutine; isCheckingPromotions keeps a second run from starting while
	/// one is active.
	/// </summary>
	private Fiber downloadFiber = new Fiber();

	private CrossPromotionSchemeDatabase database;

	/// <summary>
	/// Number of active entries processed into hub icons at the last rebuild, hidden ones included;
	/// compared with the active entry count to decide whether to rebuild.
	/// </summary>
	private int synetroHubIconsInitialized;

	public abstract string CAMPAIGN_CONTEXT { get; }

	protected CrossPromotionConfig Config { get; private set; }

	public static CrossPromotionManagerBase Instance => SingleInstance<CrossPromotionManagerBase>.instance;

	public event Action<GameObject> PromotionButtonUpdated;

	/// <summary>
	/// Registers the hub view prefab in the view pool, hooks this manager into the ad manager as a
	/// local banner source, and re-verifies promotions whenever the available bundle list changes.
	/// </summary>
	protected CrossPromotionManagerBase(AdManagerBase adManagerBase, AssetBundleManager assetBundleManagerBase, UIViewManager uiViewManager)
	{
		UIViewManager.Instance.AddNewViewToPool(Resources.Load<UIView>("SynetroHub/Prefabs/SynetroHubView"));
		adManagerBase.RegisterLocalBannerManager(new CrossPromoLocalBanner(this));
		assetBundleManagerBase.AvailableAssetBundlesUpdated += AssetBundleManagerUpdateHandler;
		this.uiViewManager = uiViewManager;
	}

	private static void Log(string message)
	{
		HockeySDKCommon.Log(message);
	}

	private static void LogError(string message)
	{
		HockeySDKCommon.LogError(message);
	}

	private void AssetBundleManagerUpdateHandler(Dictionary<string, AssetBundleManager.AssetBundleInfo> assets)
	{
		VerifyPromotionsToHandle();
	}

	protected abstract void HandleGameEvent(GameEvent e);

	protected abstract bool IsOutOfLives();

	protected abstract int GetFarthestUnlockedLevelNr();

	protected abstract Dictionary<string, AssetBundleManager.AssetBundleInfo> GetAvailableAssetBundles();

	/// <summary>
	/// Sets the configuration before verifying, since verification reads the level requirement and
	/// the entries. Hub icons are rebuilt only when the active count differs from the counter kept
	/// at the last rebuild.
	/// </summary>
	protected void UpdateConfiguration(CrossPromotionConfig config)
	{
		Log("CrossPromotionManagerBase::UpdateConfiguration - New Configuration from the server. Updaing promotion info.");
		Config = config;
		VerifyPromotionsToHandle();
		if (synetroHubIconsInitialized != GetActiveCrossPromotionsCount())
		{
			SynetroHubView synetroHubView = UIViewManager.Instance.GetView("SynetroHubView") as SynetroHubView;
			synetroHubIconsInitialized = 0;
			synetroHubView.ClearIcons();
			List<CrossPromotionEntryConfig> activeCrossPromotions = GetActiveCrossPromotions();
			for (int i = 0; i < activeCrossPromotions.Count; i++)
			{
				CrossPromotionEntryConfig crossPromotionEntryConfig = activeCrossPromotions[i];
				synetroHubIconsInitialized++;
				// Hidden entries still advance the counter, so the comparison above tracks
				// processed entries rather than icons drawn.
				if (!crossPromotionEntryConfig.HideInHUB)
				{
					IconResource iconResource = FindIconResource(crossPromotionEntryConfig.SchemeURLGoogle);
					synetroHubView.CreateIcon(crossPromotionEntryConfig, iconResource, ShouldShowHubBadgeForGame(crossPromotionEntryConfig));
				}
			}
			// The view was fetched only to edit its icons and is released right after.
			UIViewManager.Instance.ReleaseView(synetroHubView);
		}
	}

	private int GetActiveCrossPromotionsCount()
	{
		int count = 0;
		foreach (CrossPromotionEntryConfig crossPromotionEntry in Config.CrossPromotionEntries)
		{
			if (crossPromotionEntry.IsActive)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Keeps entries that are active and have all three tracker names, dropping later entries whose
	/// Google scheme URL matches an earlier one, so each game appears once in the hub.
	/// </summary>
	public List<CrossPromotionEntryConfig> GetActiveCrossPromotions()
	{
		List<CrossPromotionEntryConfig> activeEntries = new List<CrossPromotionEntryConfig>();
		foreach (CrossPromotionEntryConfig crossPromotionEntry in Config.CrossPromotionEntries)
		{
			if (!crossPromotionEntry.IsActive || string.IsNullOrEmpty(crossPromotionEntry.TrackeriOS) || string.IsNullOrEmpty(crossPromotionEntry.TrackerGoogle) || string.IsNullOrEmpty(crossPromotionEntry.TrackerAmazon))
			{
				continue;
			}
			bool alreadyListed = false;
			for (int i = 0; i < activeEntries.Count; i++)
			{
				if (activeEntries[i].SchemeURLGoogle == crossPromotionEntry.SchemeURLGoogle)
				{
					alreadyListed = true;
				}
			}
			if (!alreadyListed)
			{
				activeEntries.Add(crossPromotionEntry);
			}
		}
		return activeEntries;
	}

	protected SynetroHubIconLocationDatabase SynetroHubIconLocationDatabase
	{
		get
		{
			if (synetroHubIconLocationDatabase == null)
			{
				synetroHubIconLocationDatabase = Resources.Load<SynetroHubIconLocationDatabase>("SynetroHubIconLocationDatabase");
			}
			return synetroHubIconLocationDatabase;
		}
	}

	/// <summary>
	/// Linear search by game ID; callers pass the entry's Google scheme URL. Returns null if
	/// nothing matches.
	/// </summary>
	public IconResource FindIconResource(string gameId)
	{
		for (int i = 0; i < SynetroHubIconLocationDatabase.iconResources.Length; i++)
		{
			if (SynetroHubIconLocationDatabase.iconResources[i].gameId == gameId)
			{
				return SynetroHubIconLocationDatabase.iconResources[i];
			}
		}
		return null;
	}

	public void VerifyPromotionsToHandle()
	{
		if (!isCheckingPromotions)
		{
			downloadFiber.Start(VerifyPromotionsToHandleCr());
		}
	}

	private IEnumerator VerifyPromotionsToHandleCr()
	{
		isCheckingPromotions = true;
		if (database == null)
		{
			database = Resources.Load<CrossPromotionSchemeDatabase>("CrossPromotionSchemeDatabase");
		}
		if (database == null)
		{
			Log("CrossPromotionManagerBase::VerifyPromotionsToHandle - No cross promotion game schemes database found. Not going to handle cross promotions.");
			yield break;
		}
		// Players below the adjusted level requirement get no new candidate list;
		// promotionsToHandle keeps whatever the last run left in it.
		if (GetFarthestUnlockedLevelNr() < Config.LevelNrRequired - REQUIRED_LEVEL_THRESHOLD)
		{
			Log("CrossPromotionManagerBase::VerifyPromotionsToHandle - User does not meet the level requirement.");
			isCheckingPromotions = false;
			yield break;
		}
		Dictionary<CrossPromotionEntryConfig, bool> installedByEntry = new Dictionary<CrossPromotionEntryConfig, bool>();
		List<CrossPromotion> promotions = new List<CrossPromotion>();
		Dictionary<string, AssetBundleManager.AssetBundleInfo> availableAssetBundles = GetAvailableAssetBundles();
		foreach (CrossPromotionEntryConfig entry in Config.CrossPromotionEntries)
		{
			// An entry is a candidate only if its view bundle is listed as available and it is
			// active; the install state is looked up for each candidate.
			string fetchId = "View" + entry.ID + "Ad";
			if (!availableAssetBundles.ContainsKey(fetchId))
			{
				Log("CrossPromotionManagerBase::VerifyPromotionsToHandle - Promotion not part of the availabel asset bundles. " + fetchId);
				isCheckingPromotions = false;
			}
			else if (!entry.IsActive)
			{
				Log("CrossPromotionManagerBase::VerifyPromotionsToHandle - Promotion not active. " + fetchId);
				isCheckingPromotions = false;
			}
			else
			{
				installedByEntry.Add(entry, IsGameInstalled(entry));
			}
		}
		// If any candidate game is missing from the device, only missing games are promoted;
		// installed ones are used only when every candidate is installed.
		if (installedByEntry.ContainsValue(false))
		{
			foreach (KeyValuePair<CrossPromotionEntryConfig, bool> item in installedByEntry)
			{
				if (!item.Value)
				{
					CrossPromotion crossPromotion = new CrossPromotion
					{
						entry = item.Key,
						isInstalled = false
					};
					promotions.Add(crossPromotion);
					Log("CrossPromotionManagerBase::VerifyPromotionsToHandle - Adding promotion as not installed: " + crossPromotion.entry.ID);
				}
			}
		}
		else
		{
			foreach (KeyValuePair<CrossPromotionEntryConfig, bool> item in installedByEntry)
			{
				CrossPromotion crossPromotion = new CrossPromotion
				{
					entry = item.Key,
					isInstalled = true
				};
				promotions.Add(crossPromotion);
				Log("CrossPromotionManagerBase::VerifyPromotionsToHandle - Adding promotion as installed: " + crossPromotion.entry.ID);
			}
		}
		// The lambda's parameters are swapped, so the sort puts nonzero priorities first, highest
		// first, and zero priorities last: priorities 0, 3, 5 become 5, 3, 0. Ties compare equal,
		// and List.Sort does not keep their order.
		promotions.Sort((CrossPromotion y, CrossPromotion x) => (x.entry.Priority != 0 || y.entry.Priority != 0) ? ((x.entry.Priority != 0) ? ((y.entry.Priority != 0) ? x.entry.Priority.CompareTo(y.entry.Priority) : 1) : (-1)) : 0);
		// Downloading rebuilds promotionsToHandle before selection reads it.
		yield return DownloadCrossPromotions(promotions);
		yield return WaitForSelectPromotion();
		isCheckingPromotions = false;
	}

	private IEnumerator DownloadCrossPromotions(List<CrossPromotion> promotions)
	{
		// The list is rebuilt from scratch, so promotions no longer offered or failing
		// verification disappear.
		promotionsToHandle.Clear();
		Log("CrossPromotionManagerBase::DownloadCrossPromotions - Possible promotions: " + promotions.Count);
		foreach (CrossPromotion promotion in promotions)
		{
			string fetchId = "View" + promotion.entry.ID + "Ad";
			Dictionary<string, AssetBundleManager.AssetBundleInfo> availableAssetBundles = GetAvailableAssetBundles();
			if (!availableAssetBundles.ContainsKey(fetchId))
			{
				continue;
			}
			// Availability is checked again per promotion because the bundle list may change while
			// earlier downloads are awaited.
			promotion.url = availableAssetBundles[fetchId].URL;
			Log("CrossPromotionManagerBase::DownloadCrossPromotions - Attempting to download the view: " + fetchId);
			// keepInMemory false only checks that the bundle holds the view; assets are unloaded
			// again afterwards.
			yield return LoadAssetBundle(promotion, keepInMemory: false);
			if (promotion.isVerified)
			{
				promotionsToHandle.Add(promotion);
			}
		}
		Log("CrossPromotionManagerBase::DownloadCrossPromotions - Actual promotions: " + promotionsToHandle.Count);
	}

	protected IEnumerator WaitForSelectPromotion()
	{
		// Waits until another selection in progress finishes; the OnExit delegate clears the flag
		// when this coroutine exits.
		while (isSelectingPromotion)
		{
			yield return null;
		}
		isSelectingPromotion = true;
		yield return new Fiber.OnExit(delegate
		{
			isSelectingPromotion = false;
		});
		if (promotionsToHandle.Count == 0)
		{
			currentPromotion = null;
			currentPromotionViews = 0;
			yield break;
		}
		// With a current promotion still listed, its index is kept and advanced, wrapping, once
		// its views reach MaxViews: with 3 promotions, index 2 at 5 of 5 views moves to index 0.
		// Otherwise the last persisted ID and view count are restored the same way. Any other case
		// starts at index 0 with zero views.
		int promotionIndex = 0;
		int promotionViews = 0;
		if (currentPromotion != null)
		{
			CrossPromotion crossPromotion = promotionsToHandle.Find((CrossPromotion p) => p.entry.ID == currentPromotion.entry.ID);
			if (crossPromotion != null)
			{
				promotionIndex = promotionsToHandle.IndexOf(crossPromotion);
				if (currentPromotionViews >= crossPromotion.entry.MaxViews)
				{
					promotionIndex = ((promotionIndex < promotionsToHandle.Count - 1) ? (promotionIndex + 1) : 0);
				}
			}
		}
		else
		{
			string lastHandledOfferID = SynetroPlayerPrefs.GetString(LAST_PROMOTION_ID_KEY, string.Empty);
			if (!string.IsNullOrEmpty(lastHandledOfferID))
			{
				CrossPromotion lastHandledPromotion = promotionsToHandle.Find((CrossPromotion p) => p.entry.ID == lastHandledOfferID);
				if (lastHandledPromotion != null)
				{
					promotionViews = SynetroPlayerPrefs.GetInt(LAST_PROMOTION_VIEWS_KEY, 0);
					promotionIndex = promotionsToHandle.IndexOf(lastHandledPromotion);
					if (promotionViews >= lastHandledPromotion.entry.MaxViews)
					{
						promotionIndex = ((promotionIndex < promotionsToHandle.Count - 1) ? (promotionIndex + 1) : 0);
						promotionViews = 0;
					}
					if (promotionViews > 0)
					{
						lastHandledPromotion.wasViewShown = true;
					}
				}
			}
		}
		string previousPromotionID = string.Empty;
		if (currentPromotion != null)
		{
			previousPromotionID = currentPromotion.entry.ID;
		}
		CrossPromotion promotionToLoad = promotionsToHandle[promotionIndex];
		// The bundle is reloaded only when the pick changes, this time keeping its assets in
		// memory so the view can be added to the view manager.
		if (!string.Equals(previousPromotionID, promotionToLoad.entry.ID))
		{
			yield return LoadAssetBundle(promotionToLoad, keepInMemory: true);
			if (promotionToLoad.isVerified)
			{
				UIViewManager.Instance.AddOrReplaceView(promotionToLoad.view);
				currentPromotionButton = promotionToLoad.button;
				currentPromotion = promotionToLoad;
				currentPromotionViews = promotionViews;
			}
			// Subscribers are notified even when the load failed, receiving the previous button.
			if (this.PromotionButtonUpdated != null)
			{
				this.PromotionButtonUpdated(currentPromotionButton);
			}
		}
		// The current ID and view count are persisted each run so rotation continues after a
		// restart.
		SynetroPlayerPrefs.SetString(LAST_PROMOTION_ID_KEY, currentPromotion.entry.ID);
		SynetroPlayerPrefs.SetInt(LAST_PROMOTION_VIEWS_KEY, currentPromotionViews);
		Log($"CrossPromotionManagerBase::WaitForSelectPromotion - Selected Promotion: {currentPromotion.entry.ID}, Views:  {currentPromotionViews}");
	}

	/// <summary>
	/// Loads the promotion's bundle from cache or network, using version 0. It needs the view
	/// component to verify; the button is looked up only for games not installed.
	/// Unload(!keepInMemory) either destroys the loaded objects as well or, when kept, frees only
	/// the bundle data so the stored view and button stay usable.
	/// </summary>
	private IEnumerator LoadAssetBundle(CrossPromotion promotion, bool keepInMemory)
	{
		// Verified again by this load; a failed one leaves it unverified.
		promotion.isVerified = false;
		using (downloader = AssetBundleTools.LoadFromCacheOrDownload(promotion.url, 0))
		{
			yield return downloader;
			if (string.IsNullOrEmpty(downloader.error))
			{
				if (downloader.assetBundle != null)
				{
					UIView view = null;
					GameObject button = null;
					GameObject viewObject = downloader.assetBundle.LoadAsset<GameObject>(promotion.ViewName);
					if (viewObject != null)
					{
						view = viewObject.GetComponent<CrossPromotionView>();
					}
					if (!promotion.isInstalled)
					{
						Log("CrossPromotionManagerBase::LoadAssetBundle - Game is not installed, trying to get a button for: " + promotion.entry.ID);
						button = downloader.assetBundle.LoadAsset<GameObject>(promotion.ButtonName);
					}
					if (view != null)
					{
						Log("CrossPromotionManagerBase::LoadAssetBundle - Adding view to dynamic pool for: " + promotion.entry.ID);
						if (keepInMemory)
						{
							promotion.view = view;
						}
						if (button != null)
						{
							Log("CrossPromotionManagerBase::LoadAssetBundle - Adding button for offer: " + promotion.entry.ID);
							if (keepInMemory)
							{
								promotion.button = button;
							}
						}
						promotion.isVerified = true;
					}
					downloader.assetBundle.Unload(!keepInMemory);
				}
				else
				{
					LogError("CrossPromotionManagerBase::LoadAssetBundle - View bundle is null");
				}
			}
			else
			{
				LogError("CrossPromotionManagerBase::LoadAssetBundle - Error fetching asset bundle:  " + downloader.error);
			}
		}
	}

	/// <summary>
	/// Only shows the view if a promotion is selected and its view is registered. A non-zero
	/// closing result is treated as a click; the callback runs only when that click did not launch
	/// the game, and gets the install state read again one frame later.
	/// </summary>
	public IEnumerator ShowPromotionView(Action<bool> callback, bool activatedByTheUser, AdGroupContext context)
	{
		if (promotionsToHandle.Count == 0 || currentPromotion == null || !UIViewManager.Instance.HasDynamicView(currentPromotion.ViewName))
		{
			yield break;
		}
		// Only automatic shows count towards MaxViews; shows the user asked for do not.
		if (!activatedByTheUser)
		{
			currentPromotionViews++;
			SynetroPlayerPrefs.SetInt(LAST_PROMOTION_VIEWS_KEY, currentPromotionViews);
		}
		Log($"CrossPromotionManagerBase::ShowPromotionView - Showing protmoion: {currentPromotion.entry.ID}, Views:  {currentPromotionViews}");
		UIViewManager.UIViewState vs = UIViewManager.Instance.ShowView(currentPromotion.ViewName, currentPromotion.isInstalled, IsOutOfLives(), activatedByTheUser);
		// The impression request runs on its own fiber so the view shows without waiting for the
		// network.
		FiberCtrl.Pool.Run(LogImpression(context), false);
		yield return vs.WaitForClose();
		currentPromotion.wasViewShown = true;
		int closingResult = (int)vs.ClosingResult;
		if (closingResult != 0)
		{
			EnumeratorResult<bool> didLaunchGame = new EnumeratorResult<bool>();
			yield return CrossPromotionClickedCr(currentPromotion.entry, context, didLaunchGame);
			if (!didLaunchGame.value)
			{
				yield return null;
				bool isInstalled = IsGameInstalled(currentPromotion.entry);
				currentPromotion.isInstalled = isInstalled;
				Log("CrossPromotionManagerBase::ShowPromotionView - Is the game now installed: " + isInstalled);
				callback?.Invoke(isInstalled);
			}
		}
	}

	protected bool NeedToGetNewPromotion()
	{
		// True when nothing is selected but candidates exist, or the current promotion has used up
		// its views.
		return (currentPromotion == null && promotionsToHandle.Count > 0) || (currentPromotion != null && currentPromotionViews >= currentPromotion.entry.MaxViews);
	}

	public GameObject GetCurrentPromotionButton()
	{
		return currentPromotionButton;
	}

	/// <summary>
	/// Returns the part after the first '_': "AB_Winter" gives "Winter", "AB_Winter_2" gives
	/// "Winter". An ID without '_' is returned whole and an error is logged.
	/// </summary>
	private string GetCreativeName(string ID)
	{
		string result = ID;
		string[] idParts = ID.Split('_');
		if (idParts.Length > 1)
		{
			result = idParts[1];
			Log("CrossPromotionManagerBase::GetCreativeName - Creative: " + result);
		}
		else
		{
			LogError("CrossPromotionManagerBase::GetCreativeName - The provided ID does not follow the expected format. It should be [GameInitials]_[CreativeName]. Current ID: " + ID);
		}
		return result;
	}

	/// <summary>
	/// Impressions are sent only for games not installed, and only when both the advertising ID and
	/// the Google tracker name are present; the result is logged only.
	/// </summary>
	private IEnumerator LogImpression(AdGroupContext context)
	{
		Log("CrossPromotionManagerBase::LogImpression - Promotion is installed: " + currentPromotion.isInstalled);
		if (!currentPromotion.isInstalled)
		{
			string url = string.Empty;
			string trackerName = string.Empty;
			string adGroupContext = context.ToString();
			string creativeName = GetCreativeName(currentPromotion.entry.ID);
			string advertisementPlatform = string.Empty;
			string advertisementId = string.Empty;
			trackerName = currentPromotion.entry.TrackerGoogle;
			advertisementPlatform = "gps_adid";
			advertisementId = SystemInfoHelper.AID;
			if (!string.IsNullOrEmpty(advertisementId) && !string.IsNullOrEmpty(trackerName))
			{
				url = string.Format(IMPRESSION_URL, trackerName, CAMPAIGN_CONTEXT, adGroupContext, creativeName, advertisementPlatform, advertisementId);
				Log("CrossPromotionManagerBase::LogImpression - Adjust URL: " + url);
				using (WWW www = new WWW(url))
				{
					yield return www;
					if (string.IsNullOrEmpty(www.error))
					{
						Log("CrossPromotionManagerBase::LogImpression - Impression logged: " + url);
					}
					else
					{
						Log("CrossPromotionManagerBase::LogImpression - Impression not logged. Error: " + www.error);
					}
				}
			}
		}
	}

	/// <summary>
	/// Hub and banner clicks use the default creative name; other contexts use the creative part of
	/// the ID. The request is awaited so the click registers before the store opens; it is skipped
	/// when the tracker name is empty.
	/// </summary>
	private IEnumerator TrackClick(CrossPromotionEntryConfig promotion, AdGroupContext adGroupContext)
	{
		string url = string.Empty;
		string trackerName = string.Empty;
		string creativeName = DEFAULT_CREATIVE_NAME;
		string advertisementPlatform = string.Empty;
		string advertisementId = string.Empty;
		if (adGroupContext != AdGroupContext.SynetroHub && adGroupContext != AdGroupContext.Banner)
		{
			creativeName = GetCreativeName(promotion.ID);
		}
		trackerName = promotion.TrackerGoogle;
		advertisementPlatform = "gps_adid";
		advertisementId = SystemInfoHelper.AID;
		url = string.Format(CLICK_TRACKER_URL, trackerName, CAMPAIGN_CONTEXT, adGroupContext, creativeName, advertisementPlatform, advertisementId);
		if (!string.IsNullOrEmpty(trackerName))
		{
			Log("CrossPromotionManagerBase::TrackClick - URL: " + url);
			using (WWW www = new WWW(url))
			{
				yield return www;
			}
		}
	}

	private void SendToStore(CrossPromotionEntryConfig promotion, AdGroupContext adGroupContext)
	{
		string storeUrl = promotion.StoreURLGoogle;
		Log("CrossPromotionManager::SendToStore -  Sending to Google Store");
		if (!string.IsNullOrEmpty(storeUrl))
		{
			URLHelper.OpenURL(storeUrl);
		}
	}

	private void LaunchGame(CrossPromotionEntryConfig promotion)
	{
		string packageName = promotion.SchemeURLGoogle;
		ActivityAndroid.launchOtherApp(packageName);
		Log("CrossPromotionManager::LaunchGame - Launching Android Google app.");
	}

	private bool IsGameInstalled(CrossPromotionEntryConfig crossPromotion)
	{
		string packageName = crossPromotion.SchemeURLGoogle;
		return ActivityAndroid.isPackageInstalled(packageName);
	}

	public void ShowHub(Vector3? buttonLocation = null)
	{
		UIViewManager.UIViewState viewState = UIViewManager.Instance.ShowView("SynetroHubView");
		SynetroHubView synetroHubView = viewState.View as SynetroHubView;
		synetroHubView.StartAnimation(buttonLocation);
		synetroHubView.IconClicked = CrossPromotionClicked;
	}

	/// <summary>
	/// The getter returns a fresh list each time, so the changed list has to be assigned back to be
	/// stored.
	/// </summary>
	private void PersistGamesSeenInSynetroHub(CrossPromotionEntryConfig crossPromo)
	{
		if (!crossPromo.IgnoreBadge && !PersistedGamesClickedInSynetroHub.Contains(crossPromo.SchemeURLGoogle))
		{
			List<string> persistedGamesClickedInSynetroHub = PersistedGamesClickedInSynetroHub;
			persistedGamesClickedInSynetroHub.Add(crossPromo.SchemeURLGoogle);
			PersistedGamesClickedInSynetroHub = persistedGamesClickedInSynetroHub;
		}
	}

	/// <summary>
	/// A badge shows for a game that does not ignore badges, is not installed and has never been
	/// clicked.
	/// </summary>
	public bool ShouldShowHubBadgeForGame(CrossPromotionEntryConfig crossPromo)
	{
		return !crossPromo.IgnoreBadge && !IsGameInstalled(crossPromo) && !PersistedGamesClickedInSynetroHub.Contains(crossPromo.SchemeURLGoogle);
	}

	public bool HasAnyHubBadgesToShow()
	{
		List<CrossPromotionEntryConfig> activeCrossPromotions = GetActiveCrossPromotions();
		foreach (CrossPromotionEntryConfig item in activeCrossPromotions)
		{
			if (ShouldShowHubBadgeForGame(item))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Stored as a JSON array of Google scheme URLs in a secured pref; an empty stored string reads
	/// as an empty list, and assigning null stores an empty string.
	/// </summary>
	private static List<string> PersistedGamesClickedInSynetroHub
	{
		get
		{
			string securedString = SynetroPlayerPrefs.GetSecuredString(PREFS_GAMES_CLICKED_IN_SYNETRO_HUB, string.Empty);
			if (securedString.Length > 0)
			{
				return JsonSerializer.ArrayListToGenericList<string>(MiniJsonExtensions.arrayListFromJson(securedString));
			}
			return new List<string>();
		}
		set
		{
			if (value != null)
			{
				SynetroPlayerPrefs.SetSecuredString(PREFS_GAMES_CLICKED_IN_SYNETRO_HUB, MiniJsonExtensions.toJson(JsonSerializer.GenericListToArrayList(value)));
			}
			else
			{
				SynetroPlayerPrefs.SetSecuredString(PREFS_GAMES_CLICKED_IN_SYNETRO_HUB, string.Empty);
			}
		}
	}

	public void CrossPromotionClicked(CrossPromotionEntryConfig crossPromotion, AdGroupContext context)
	{
		EnumeratorResult<bool> result = new EnumeratorResult<bool>();
		FiberCtrl.Pool.Run(CrossPromotionClickedCr(crossPromotion, context, result), false);
	}

	/// <summary>
	/// Marks the game as clicked for the badge logic first. Installed games are launched directly;
	/// otherwise a progress view covers the click-tracking request before the store opens. result
	/// is true only when the game was launched.
	/// </summary>
	private IEnumerator CrossPromotionClickedCr(CrossPromotionEntryConfig crossPromotion, AdGroupContext context, EnumeratorResult<bool> result)
	{
		PersistGamesSeenInSynetroHub(crossPromotion);
		bool didLaunchGame = false;
		bool isInstalled = IsGameInstalled(crossPromotion);
		if (isInstalled)
		{
			Log("CrossPromotionManagerBase::CrossPromotionClicked - Attempting to launch the game: " + crossPromotion.ID);
			LaunchGame(crossPromotion);
			didLaunchGame = true;
		}
		else
		{
			Log("CrossPromotionManagerBase::CrossPromotionClicked - Attempting to launch the store page for the game: " + crossPromotion.ID);
			object vs = DialogViews.ShowProgressView(string.Empty);
			yield return TrackClick(crossPromotion, context);
			DialogViews.CloseView(vs);
			SendToStore(crossPromotion, context);
		}
		result.value = didLaunchGame;
	}
}
