using System;
using System.Collections.Generic;

/// <summary>
/// The boosters the player owns, by type, and which ones want the player's attention (newly
/// given). Kept in the user settings and merged with another device's copy.
/// </summary>
public class BoostManager
{
    private readonly UserSettingsManager userSettingsManager;

    public event Action BoostersChanged;

    public BoostManager(UserSettingsManager userSettingsManager)
    {
        this.userSettingsManager = userSettingsManager;
    }

    private PersistableState State
    {
        get
        {
            if (userSettingsManager.BoostManagerState == null)
            {
                userSettingsManager.BoostManagerState = new PersistableState();
            }
            return userSettingsManager.BoostManagerState;
        }
    }

    public int GetNumberOfBoosters(StartBoosterType type)
    {
        int amount;
        return State.Boosters.TryGetValue(type.ToString(), out amount) ? amount : 0;
    }

    /// <summary>
    /// Adds boosters; added ones want attention until the player takes one into a level.
    /// </summary>
    public void AddBooster(StartBoosterType type, int amount)
    {
        if (type == StartBoosterType.None || amount == 0)
        {
            return;
        }
        State.Boosters[type.ToString()] = Math.Max(0, GetNumberOfBoosters(type) + amount);
        if (amount > 0)
        {
            State.SetAttention(type.ToString(), true);
        }
        Save();
    }

    /// <summary>
    /// Uses one booster; with none left nothing changes.
    /// </summary>
    public void ConsumeBooster(StartBoosterType type)
    {
        int amount = GetNumberOfBoosters(type);
        if (amount <= 0)
        {
            return;
        }
        State.Boosters[type.ToString()] = amount - 1;
        Save();
    }

    public bool IsBoosterNeedingAttention(StartBoosterType type)
    {
        return State.Attention.Contains(type.ToString()) && GetNumberOfBoosters(type) > 0;
    }

    public void MarkBoosterToGetAttention(StartBoosterType type, bool wantsAttention)
    {
        State.SetAttention(type.ToString(), wantsAttention);
        Save();
    }

    /// <summary>
    /// The booster a reward id names ("PowerPieces", "ExtraMoves" ...); None for any other id.
    /// </summary>
    public StartBoosterType GetBoosterFromRewardString(string reward)
    {
        StartBoosterType type;
        if (!string.IsNullOrEmpty(reward) && Enum.TryParse(reward.Trim(), true, out type) && Enum.IsDefined(typeof(StartBoosterType), type))
        {
            return type;
        }
        return StartBoosterType.None;
    }

    private void Save()
    {
        userSettingsManager.BoostManagerState = State;
        if (BoostersChanged != null)
        {
            BoostersChanged();
        }
    }

    public class PersistableState
    {
        public PersistableState()
        {
            Boosters = new Dictionary<string, int>();
            Attention = new List<string>();
        }

        /// <summary>
        /// Owned amount by booster name.
        /// </summary>
        [JsonSerializable("b", typeof(int))]
        public Dictionary<string, int> Boosters { get; set; }

        [JsonSerializable("a", typeof(string))]
        public List<string> Attention { get; set; }

        public void SetAttention(string booster, bool wantsAttention)
        {
            if (wantsAttention && !Attention.Contains(booster))
            {
                Attention.Add(booster);
            }
            else if (!wantsAttention)
            {
                Attention.Remove(booster);
            }
        }

        /// <summary>
        /// Adds what the other copy gained or spent since the shared base; without a base the
        /// larger amount of each booster wins.
        /// </summary>
        public void MergeOtherIntoThis(PersistableState other, PersistableState old)
        {
            if (other == null)
            {
                return;
            }
            foreach (var kvp in other.Boosters)
            {
                int mine;
                Boosters.TryGetValue(kvp.Key, out mine);
                if (old != null)
                {
                    int baseAmount;
                    old.Boosters.TryGetValue(kvp.Key, out baseAmount);
                    Boosters[kvp.Key] = Math.Max(0, mine + kvp.Value - baseAmount);
                }
                else
                {
                    Boosters[kvp.Key] = Math.Max(mine, kvp.Value);
                }
            }
            foreach (string booster in other.Attention)
            {
                SetAttention(booster, true);
            }
        }

        public bool DataEqual(PersistableState other)
        {
            if (other == null || Boosters.Count != other.Boosters.Count || Attention.Count != other.Attention.Count)
            {
                return false;
            }
            foreach (var kvp in Boosters)
            {
                int amount;
                if (!other.Boosters.TryGetValue(kvp.Key, out amount) || amount != kvp.Value)
                {
                    return false;
                }
            }
            foreach (string booster in Attention)
            {
                if (!other.Attention.Contains(booster))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
