using System;
using VelviNia.Foundation;

/// <summary>
/// The VIP program: a subscription bought in the shop (ShopItemType.Vip). Buying it makes the
/// player VIP (shown to others through the public settings), gives the configured start bonus in
/// coins, and each later day with VIP gives the day bonus once.
/// </summary>
public class VipManager
{
    public event Action<bool> VipStateChanged;

    readonly UserSettingsManager userSettingsManager;
    readonly Synetro.ConfigurationManager configurationManager;

    public VipManager(UserSettingsManager userSettingsManager, Synetro.ConfigurationManager configurationManager)
    {
        this.userSettingsManager = userSettingsManager;
        this.configurationManager = configurationManager;
        // A VIP state merged in from the cloud copy shows on this device too.
        userSettingsManager.SettingsSynced += OnSettingsSynced;
    }

    PersistableState State
    {
        get { return userSettingsManager.VipManagerState; }
    }

    VipProgramConfig Config
    {
        get { return configurationManager.GetConfig<VipProgramConfig>(); }
    }

    public bool UserIsVip()
    {
        return State.IsVip;
    }

    /// <summary>
    /// Called by the shop once a VIP purchase has completed. Buying again while VIP keeps the
    /// status and gives no second start bonus.
    /// </summary>
    public void UserBoughtVipSubscription()
    {
        if (State.IsVip)
        {
            return;
        }

        State.IsVip = true;
        State.LastDayBonusDate = DateTime.UtcNow.Date;
        Save();

        userSettingsManager.UserIsVip = true;
        if (Config.StartBonus > 0)
        {
            userSettingsManager.AddCoins(Config.StartBonus, "Vip|StartBonus");
        }

        OnVipStateChanged();
    }

    /// <summary>
    /// Gives the day's bonus the first time it is asked for on a UTC day while VIP. Returns null
    /// when there is nothing to give (not VIP, already given today, or no bonus configured).
    /// </summary>
    public VipDayBonus ClaimDayBonus()
    {
        if (!State.IsVip || Config.DayBonus <= 0 || State.LastDayBonusDate >= DateTime.UtcNow.Date)
        {
            return null;
        }

        State.LastDayBonusDate = DateTime.UtcNow.Date;
        Save();

        var bonus = new VipDayBonus();
        bonus.Coins = Config.DayBonus;
        userSettingsManager.AddCoins(bonus.Coins, "Vip|DayBonus");
        return bonus;
    }

    void OnSettingsSynced(UserSettingsManager mgr)
    {
        if (State.IsVip && !userSettingsManager.UserIsVip)
        {
            userSettingsManager.UserIsVip = true;
            OnVipStateChanged();
        }
    }

    void Save()
    {
        userSettingsManager.VipManagerState = State;
    }

    void OnVipStateChanged()
    {
        if (VipStateChanged != null)
        {
            VipStateChanged(UserIsVip());
        }
    }

    public class PersistableState
    {
        public PersistableState()
        {
            IsVip = false;
            LastDayBonusDate = DateTime.MinValue;
        }

        [JsonSerializable("iv")]
        public bool IsVip { get; set; }

        [JsonSerializable("db")]
        public DateTime LastDayBonusDate { get; set; }

        /// <summary>
        /// VIP on either side stays VIP; the later day-bonus date wins, so a bonus taken on one
        /// device is not taken again on the other. The base copy is not needed for either.
        /// </summary>
        public void MergeOtherIntoThis(PersistableState other, PersistableState old)
        {
            if (other == null)
            {
                return;
            }

            IsVip |= other.IsVip;
            if (other.LastDayBonusDate > LastDayBonusDate)
            {
                LastDayBonusDate = other.LastDayBonusDate;
            }
        }

        public bool DataEqual(PersistableState other)
        {
            return IsVip == other.IsVip && LastDayBonusDate == other.LastDayBonusDate;
        }
    }
}
