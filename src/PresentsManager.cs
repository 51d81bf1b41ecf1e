using System;
using System.Collections.Generic;

/// <summary>
/// Presents collected on the board add up over levels; each PresentsRequiredForReward of them open
/// into one start booster, queued for the celebration screen (RewardType.PresentOpened). The count
/// and whether the first-present explanation was seen are saved in the user settings.
/// </summary>
public class PresentsManager
{
    static readonly StartBoosterType[] RewardBoosters =
    {
        StartBoosterType.PowerPieces,
        StartBoosterType.PiecePainter,
        StartBoosterType.ColorDestroyer
    };

    readonly UserSettingsManager userSettingsManager;
    readonly Synetro.ConfigurationManager configurationManager;
    readonly BoostManager boostManager;
    readonly CelebrationManager celebrationManager;
    readonly Random random = new Random();

    public PresentsManager(UserSettingsManager userSettingsManager, Synetro.ConfigurationManager configurationManager, BoostManager boostManager, CelebrationManager celebrationManager)
    {
        this.userSettingsManager = userSettingsManager;
        this.configurationManager = configurationManager;
        this.boostManager = boostManager;
        this.celebrationManager = celebrationManager;
    }

    PersistableState State
    {
        get { return userSettingsManager.PresentsManagerState; }
    }

    PresentsConfig Config
    {
        get { return configurationManager.GetConfig<PresentsConfig>(); }
    }

    public bool HasSeenExplanation
    {
        get { return State.HasSeenExplanation; }
        set
        {
            State.HasSeenExplanation = value;
            Save();
        }
    }

    public int PresentsRequiredForReward
    {
        get { return Math.Max(1, Config.PresentsRequiredForReward); }
    }

    /// <summary>
    /// Adds presents collected in a won level. Every full set opens into a booster, which is added
    /// to the player's boosters and queued for the celebration screen. Returns the boosters given.
    /// </summary>
    public List<StartBoosterType> AddCollectedPresents(int count)
    {
        var given = new List<StartBoosterType>();
        if (count <= 0)
        {
            return given;
        }

        State.PresentsCollected += count;
        while (State.PresentsCollected >= PresentsRequiredForReward)
        {
            State.PresentsCollected -= PresentsRequiredForReward;
            StartBoosterType booster = RewardBoosters[random.Next(RewardBoosters.Length)];
            boostManager.AddBooster(booster, 1);
            celebrationManager.AddRewardForCelebration(booster.ToString(), 1);
            given.Add(booster);
        }
        Save();
        return given;
    }

    void Save()
    {
        userSettingsManager.PresentsManagerState = State;
    }

    public class PersistableState
    {
        [JsonSerializable("pc")]
        public int PresentsCollected { get; set; }

        [JsonSerializable("se")]
        public bool HasSeenExplanation { get; set; }

        /// <summary>
        /// The other side's presents collected since the base copy are added; without a base the
        /// larger count wins. The explanation counts as seen if either side saw it.
        /// </summary>
        public void MergeOtherIntoThis(PersistableState other, PersistableState old)
        {
            if (other == null)
            {
                return;
            }

            if (old != null)
            {
                PresentsCollected = Math.Max(0, PresentsCollected + other.PresentsCollected - old.PresentsCollected);
            }
            else
            {
                PresentsCollected = Math.Max(PresentsCollected, other.PresentsCollected);
            }
            HasSeenExplanation |= other.HasSeenExplanation;
        }

        public bool DataEqual(PersistableState other)
        {
            return PresentsCollected == other.PresentsCollected && HasSeenExplanation == other.HasSeenExplanation;
        }
    }
}
