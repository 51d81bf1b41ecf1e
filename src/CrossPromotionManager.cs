/*
 * Connects the shared cross-promotion logic to this game's level progress, lives, asset bundles
 * and remote configuration. On construction it applies the current CrossPromotionConfig, reapplies
 * it on every configuration update, listens for game events and registers itself with the map
 * popup flow. A promotion is offered only when one is selected, it is not installed, a config is
 * loaded and the farthest unlocked level has reached LevelNrRequired. The button also needs the
 * view to have been shown once.
 */
using System.Collections.Generic;
using Fibers;
using UnityEngine;
using System.Collections;

using VelviNia.RateUs;
using VelviNia.GoalTracker;
using VelviNia.PuzzleGame.MainLevels;
using VelviNia.PuzzleGame.Boosters;
using VelviNia.PuzzleGame.UserGeneratedContent.UGCServices;


using VelviNia.Foundation;
using VelviNia.PuzzleGame.GameCore;
using VelviNia.PuzzleGame.UserGeneratedContent.UGCData;
using VelviNia.Rest;

public class CrossPromotionManager : CrossPromotionManagerBase, MapPopupManager.IMapPopup
{
	private readonly AssetBundleManager assetBundleManager;
    private readonly Synetro.ConfigurationManager configurationManager;

    /// <summary>
    /// The config is applied before the event and popup hooks are attached, so Config is already
    /// set when their first callbacks arrive.
    /// </summary>
    public CrossPromotionManager(Synetro.ConfigurationManager configurationManager, AdManagerBase adManagerBase, AssetBundleManager assetBundleManager, UIViewManager uiViewManager) : base(adManagerBase, assetBundleManager, uiViewManager)
	{
		this.assetBundleManager = assetBundleManager;
        this.configurationManager = configurationManager;

        UpdateConfiguration(configurationManager.GetConfig<CrossPromotionConfig>());

        ManagerRepository.Get<GameEventManager>().OnGameEvent += HandleGameEvent;
        configurationManager.ConfigurationUpdated += ConfigurationUpdateHandler;
        MapPopupManager.Instance.RegisterPopupObject(this);
    }

	public override string CAMPAIGN_CONTEXT { get { return Constants.CROSS_PROMOTION_CAMPAIGN_CONTEXT; } }

    // MapPopupManager.IMapPopup
    public IEnumerator ShowPopup(bool activatedByTheUser, string context)
    {
        // When a new promotion is needed, it waits for one to be selected and stores
        // currentPromotionViews before showing anything. The view is then opened, with the context
        // string converted to AdGroupContext.
        if (NeedToGetNewPromotion())
        {
            yield return WaitForSelectPromotion();
            SynetroPlayerPrefs.SetInt(LAST_PROMOTION_VIEWS_KEY, currentPromotionViews);
        }

        yield return ShowPromotionView(null, activatedByTheUser, (AdGroupContext)context);
    }

    public void TryShowPopup(int unlockedLevelIndex, MapPopupManager.PopupFlow popupFlow)
    {
        // The unlockedLevelIndex argument is not used; ShouldShowPopup reads the farthest unlocked
        // level itself. Popups queued here are marked as not user-activated, with the context
        // "Popup".
        if (ShouldShowPopup())
        {
            popupFlow.AddPopup(ShowPopup(false, "Popup"));
        }
    }

    private bool ShouldShowPopup()
	{
		return currentPromotion != null && !currentPromotion.isInstalled && Config != null && MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber() >= Config.LevelNrRequired;
    }

	public bool ShouldShowPromotionButton
	{
		get { return currentPromotion != null && !currentPromotion.isInstalled && currentPromotionButton != null && Config != null && MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber() >= Config.LevelNrRequired && currentPromotion.wasViewShown; }
	}

    private void ConfigurationUpdateHandler()
    {
        UpdateConfiguration(configurationManager.GetConfig<CrossPromotionConfig>());
    }

    protected override void HandleGameEvent(GameEvent e)
    {
        // Checks for pending promotions only at the end of a level, and only when the farthest
        // level equals exactly LevelNrRequired minus REQUIRED_LEVEL_THRESHOLD. For example, with a
        // requirement of 10 and a threshold of 2, this happens only at level 8.
        if (e.type == GameEventType.LevelEnded && MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber() == Config.LevelNrRequired - REQUIRED_LEVEL_THRESHOLD)
            VerifyPromotionsToHandle(); // check if any promotion is pending
    }

    protected override int GetFarthestUnlockedLevelNr()
    {
        return MainProgressionManager.Instance.GetFarthestUnlockedLevelHumanNumber();
    }

    protected override Dictionary<string, AssetBundleManager.AssetBundleInfo> GetAvailableAssetBundles()
    {
        return assetBundleManager.AvailableAssetBundles;
    }

    protected override bool IsOutOfLives()
    {
        // The player counts as out of lives when Lives is zero or negative.
        return ManagerRepository.Get<UserSettingsManager>().Lives <= 0;
    }
}
