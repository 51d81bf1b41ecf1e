/*
 * Looks up shop items from the current shop configuration and turns completed purchases into
 * in-game rewards. The constructor subscribes HandleIapSuccess to the store's purchase-success
 * event. That handler finds the configured item by product identifier and hands it to
 * HandleShopItemBought. HandleShopItemBought dispatches on the item type to the booster, lives,
 * coin, ticket or VIP collaborators, then syncs user settings. Callers can set analytics context
 * before a purchase; the handler reads it from the shared field. ShouldShowRemoveAdsText
 * separately compares the app's bundle version with a configured maximum.
 */
using System.Collections.Generic;

/// <summary>
/// Keeps no item list of its own. Every lookup reads the item list from configuration at the time
/// of the call.
/// </summary>
public class ShopManager : SingleInstance<ShopManager>
{
    private readonly InAppPurchaseManagerBase inAppPurchaseManagerBase;
    private readonly UserSettingsManager userSettingsManager;
    private readonly Synetro.ConfigurationManager configurationManager;
    private readonly LivesManager livesManager;
    private readonly BoostManager boostManager;
    private readonly VipManager vipManager;
    private readonly CelebrationManager celebrationManager;
    private readonly TournamentManager tournamentManager;
               
    /// <summary>
    /// Analytics context for the next store purchase. The handler keeps a value set by the caller
    /// after the purchase and overwrites its session and transaction ids on the next one.
    /// </summary>
    private CoinShopDataForAnalytics currentPurchaseCoinShopDataForAnalytics;

    public ShopManager(InAppPurchaseManagerBase inAppPurchaseManagerBase, UserSettingsManager userSettingsManager,
        Synetro.ConfigurationManager configurationManager, LivesManager livesManager, BoostManager boostManager,
        VipManager vipManager, CelebrationManager celebrationManager, TournamentManager tournamentManager)
    {
        this.inAppPurchaseManagerBase = inAppPurchaseManagerBase;
        // From here on, every successful store purchase reaches HandleIapSuccess, for as long as
        // the event source holds this subscription.
        this.inAppPurchaseManagerBase.PurchaseSuccessfulEvent += HandleIapSuccess;

        this.userSettingsManager = userSettingsManager;
        this.configurationManager = configurationManager;
        this.livesManager = livesManager;
        this.boostManager = boostManager;
        this.vipManager = vipManager;
        this.celebrationManager = celebrationManager;
        this.tournamentManager = tournamentManager;
    }

    /// <summary>
    /// Fetched on each access, so the lookups always see whichever config the configuration manager
    /// currently returns.
    /// </summary>
    private ShopItemsConfig Config
    {
        get { return configurationManager.GetConfig<ShopItemsConfig>(); }
    }

    /// <summary>
    /// Returns the first match in config order, so later items of the same type are unreachable
    /// here. Returns null when nothing matches.
    /// </summary>
    public ShopItem GetShopItem(ShopItemType itemType)
    {
        foreach (var shopItem in Config.ShopItems)
        {
            if (shopItem.Type == itemType)
                return shopItem;
        }

        return null;
    }

    /// <summary>
    /// Uses exact ordinal string equality, so case or whitespace differences give null.
    /// </summary>
    public ShopItem GetShopItemFromFullIapIdentifier(string iapIdentifier)
    {
        foreach (var shopItem in Config.ShopItems)
        {
            if (shopItem.FullIAPIdentifier == iapIdentifier)
                return shopItem;
        }

        return null;
    }

    public ShopItem GetShopItemFromBoosterType(StartBoosterType startBoosterType)
    {
        foreach (var shopItem in Config.ShopItems)
        {
            if (shopItem.BoosterType == startBoosterType)
                return shopItem;
        }

        return null;
    }

    /// <summary>
    /// Only the eight booster-like types are mapped. Every other type, such as ExtraLives or
    /// CoinPack, yields StartBoosterType.None.
    /// </summary>
    public StartBoosterType GetBoosterTypeFromShopItem(ShopItemType itemType)
    {
        var boosterType = StartBoosterType.None;
        switch (itemType)
        {
            case ShopItemType.PowerPieces:
                boosterType = StartBoosterType.PowerPieces;
                break;
            case ShopItemType.PiecePainter:
                boosterType = StartBoosterType.PiecePainter;
                break;
            case ShopItemType.RadiusDestroyer:
                boosterType = StartBoosterType.RadiusDestroyer;
                break;
            case ShopItemType.ColorDestroyer:
                boosterType = StartBoosterType.ColorDestroyer;
                break;
            case ShopItemType.Continue:
                boosterType = StartBoosterType.Continue;
                break;
            case ShopItemType.ResetBombs:
                boosterType = StartBoosterType.ResetBombs;
                break;
            case ShopItemType.ExtraMoves:
                boosterType = StartBoosterType.ExtraMoves;
                break;
            case ShopItemType.RotatorBee:
                boosterType = StartBoosterType.RotatorBee;
                break;
        }

        return boosterType;
    }

    /// <summary>
    /// Continue, ResetBombs and ExtraMoves share the "ExtraMoves" icon. Types not listed, such as
    /// RotatorBee or CoinPack, return an empty string.
    /// </summary>
    public string GetIconNameFromShopItem(ShopItemType itemType)
    {
        var iconName = string.Empty;

        switch (itemType)
        {
            case ShopItemType.PowerPieces:
                iconName = "PowerPieces";
                break;
            case ShopItemType.PiecePainter:
                iconName = "PiecePainter";
                break;
            case ShopItemType.Continue:
                iconName = "ExtraMoves";
                break;
            case ShopItemType.SpecialContinue:
                iconName = "SpecialContinuePack";
                break;
            case ShopItemType.ResetBombs:
                iconName = "ExtraMoves";
                break;
            case ShopItemType.ExtraLives:
                iconName = "NermalHeart";
                break;
            case ShopItemType.ColorDestroyer:
                iconName = "ColorDestroyer";
                break;
            case ShopItemType.RadiusDestroyer:
                iconName = "RadiusDestroyer";
                break;
            case ShopItemType.ExtraMoves:
                iconName = "ExtraMoves";
                break;
            case ShopItemType.UnlockLevels:
                iconName = "UnlockLevels";
                break;
        }

        return iconName;
    }

    /// <summary>
    /// Lazy iterator: the config is read only when enumeration starts, and it yields every match in
    /// config order.
    /// </summary>
    public IEnumerable<ShopItem> ShopItemsWithType(ShopItemType type)
    {
        foreach (var item in Config.ShopItems)
        {
            if (item.Type == type)
            {
                yield return item;
            }
        }
    }

    public void SetCurrentPurchaseCoinShopDataForAnalytics(CoinShopDataForAnalytics coinShopDataForAnalytics)
    {
        currentPurchaseCoinShopDataForAnalytics = coinShopDataForAnalytics;
    }

    private void HandleIapSuccess(InAppPurchaseManagerBase.PurchaseSuccessfulEventData purchaseEventData)
    {
        bool deletePurchaseShopData = false; // If there is no current purchase coin shop data , we have to use and set a default one

        // The default is created so the id assignments below always have a target. It is discarded
        // afterwards, so it never leaks into a later purchase as if a caller had set it.
        if (currentPurchaseCoinShopDataForAnalytics == null)
        {
            currentPurchaseCoinShopDataForAnalytics = new CoinShopDataForAnalytics()
            {
                location = CoinShopLaunchLocation.Unknown,
                levelId = -1
            };

            deletePurchaseShopData = true;
        }

        currentPurchaseCoinShopDataForAnalytics.purchaseSessionId = purchaseEventData.PurchaseSessionId;
        currentPurchaseCoinShopDataForAnalytics.transactionId = purchaseEventData.TransactionId;

        // An unconfigured product id gives null. In that case nothing is granted, but settings are
        // still synced.
        var shopItem = GetShopItemFromFullIapIdentifier(purchaseEventData.ProductId);

        HandleShopItemBought(shopItem, currentPurchaseCoinShopDataForAnalytics);

        if (deletePurchaseShopData)
        {
            currentPurchaseCoinShopDataForAnalytics = null;
        }
    }

    /// <summary>
    /// Tolerates a null item. The analytics argument is used only by coin packs and may be null
    /// when called directly.
    /// </summary>
    public void HandleShopItemBought(ShopItem shopItem,
        CoinShopDataForAnalytics coinShopDataForAnalytics = null)
    {
        if (shopItem != null)
        {
            switch (shopItem.Type)
            {
                case ShopItemType.PowerPieces:
                    // Grants the booster named on the item itself, not one derived through
                    // GetBoosterTypeFromShopItem.
                    boostManager.AddBooster(shopItem.BoosterType, shopItem.GetAmount);
                    break;
                case ShopItemType.PiecePainter:
                    boostManager.AddBooster(shopItem.BoosterType, shopItem.GetAmount);
                    break;
                case ShopItemType.Continue:
                    boostManager.AddBooster(shopItem.BoosterType, shopItem.GetAmount);
                    break;
                case ShopItemType.ResetBombs:
                    boostManager.AddBooster(shopItem.BoosterType, shopItem.GetAmount);
                    break;
                case ShopItemType.ColorDestroyer:
                    boostManager.AddBooster(shopItem.BoosterType, shopItem.GetAmount);
                    break;
                case ShopItemType.RadiusDestroyer:
                    boostManager.AddBooster(shopItem.BoosterType, shopItem.GetAmount);
                    break;
                case ShopItemType.ExtraMoves:
                    boostManager.AddBooster(shopItem.BoosterType, shopItem.GetAmount);
                    break;
                case ShopItemType.RotatorBee:
                    boostManager.AddBooster(shopItem.BoosterType, shopItem.GetAmount);
                    break;
                // Both types refill regular and tournament lives alike, and only upward. For
                // example, with a max of 5, Lives 2 becomes 5, while Lives 7 stays 7.
                case ShopItemType.ExtraLives:
                case ShopItemType.ExtraTournamentLives:
                    LivesConfig livesConfig = configurationManager.GetConfig<LivesConfig>();
                    if (userSettingsManager.Lives < livesConfig.LifeRegenerationMaxCount)
                    {
                        userSettingsManager.Lives = livesConfig.LifeRegenerationMaxCount;
                    }

                    TournamentConfig tournamentConfig = configurationManager.GetConfig<TournamentConfig>();
                    if (tournamentManager.GetNumberOfLives() < tournamentConfig.LifeRegenerationMaxCount)
                    {
                        tournamentManager.SetLives(tournamentConfig.LifeRegenerationMaxCount);
                    }

                    break;
                case ShopItemType.UnlockLevels:
                    //DO NOTHING
                    break;
                case ShopItemType.CoinPack:
                    userSettingsManager.AddCoins(shopItem.GetAmount, "Shop|CoinsPack");
                    // The threshold is checked against Amount, while coins are granted with
                    // GetAmount. For example, with MinCoinsPurchForInfLives at 1000, a pack whose
                    // Amount is 1200 also triggers SetInfiniteLives(-1).
                    if (shopItem.Amount >= configurationManager.GetConfig<LivesConfig>().MinCoinsPurchForInfLives)
                    {
                        livesManager.SetInfiniteLives(-1);
                    }

                    Analytics.Instance.LogCoinsReceived(coinShopDataForAnalytics, shopItem.GetAmount, shopItem.Title);
                    break;
                case ShopItemType.TournamentTicketPack:
                    tournamentManager.AddTicketsToUser(shopItem.TicketType, shopItem.GetAmount);
                    break;
                case ShopItemType.Vip:
                    vipManager.UserBoughtVipSubscription();
                    break;
            }
        }

        // Runs for every call, whatever the item type and even when the item is null.
        userSettingsManager.SyncUserSettings();
    }

    /// <summary>
    /// True only when the bundle version is no later than the configured maximum, and false when
    /// the maximum is empty or not in three-part form.
    /// </summary>
    public bool ShouldShowRemoveAdsText()
    {
        // Read through the static accessor rather than the injected configuration manager.
        string maxBundleVersion =
            Synetro.ConfigurationManager.Get<ShopConfiguration>().MaximumVersionToShowAdRemovalTextIOS;
        if (!string.IsNullOrEmpty(maxBundleVersion))
        {
            string[] versionParts = maxBundleVersion.Split('.');
            string[] bundleParts = SystemInfoHelper.BundleShortVersion.Split('.');

            if (versionParts.Length == 3 && bundleParts.Length == 3)
            {
                // int.Parse throws on non-numeric text. Only the bundle's patch part is parsed
                // tolerantly, so a bundle of "3.4.1b" returns false instead of throwing.
                int maxMajor = int.Parse(versionParts[0]);
                int maxMinor = int.Parse(versionParts[1]);
                int maxPatch = int.Parse(versionParts[2]);

                int major = int.Parse(bundleParts[0]);
                int minor = int.Parse(bundleParts[1]);
                int patch;
                if (!int.TryParse(bundleParts[2], out patch))
                {
                    return false;
                }

                // Compared part by part, from the most significant part down. With a max of
                // "3.4.2": "2.9.9" gives true at the major step, "3.5.0" gives false at the minor
                // step, and "3.4.2" gives true because the patch check is inclusive.
                if (major != maxMajor)
                {
                    return major < maxMajor;
                }

                if (minor != maxMinor)
                {
                    return minor < maxMinor;
                }

                return patch <= maxPatch;
            }
        }

        return false;
    }
}
