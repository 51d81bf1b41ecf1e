using Synetro;

/// <summary>
/// Level database for the challenge: each set is a tier whose children are the set's levels.
/// </summary>
public class MasteryChallengeDatabase : LevelDatabase
{
    public MasteryChallengeDatabase()
    {
    }

    public override LevelProxy GetLevel(int levelIndex)
    {
        return GetLevelGroup(MasteryChallengeManager.Instance.CurrentSetId, levelIndex);
    }

    public LevelProxy GetLevelGroup(int tierIndex, int levelGroupIndex)
    {
        // The set's tier holds its levels as children.
        LevelProxy tier = GetDifficultyTier(tierIndex);
        return tier.IsValid && levelGroupIndex >= 0 ? tier.CreateChildProxy(levelGroupIndex) : LevelProxy.Invalid;
    }

    public LevelProxy GetDifficultyTier(int tierIndex)
    {
        // Negative tiers produce the invalid proxy instead of a proxy with a negative index.
        if (tierIndex < 0)
        {
            return LevelProxy.Invalid;
        }

        return new LevelProxy(this, new[] { tierIndex });
    }

    public override string GetAnalyticsDescriptor()
    {
        return string.Format("mastery-challenge-{0}", string.Empty);
    }

    public override string GetPersistedKey(LevelProxy levelProxy)
    {
        // Every level maps to the same persisted key, so no per-level data is stored under it.
        return "DummyEntryMasteryChallenge";
    }

    /// <summary>
    /// Saving goes through the manager, which persists the whole challenge state.
    /// </summary>
    public override void Save()
    {
        MasteryChallengeManager.Instance.Save();
    }

    public override ILevelAccomplishment GetLevelData(bool createIfNotExisting, LevelProxy levelProxy)
    {
        int levelIndex = levelProxy.Index;

        //fake the levels as completed here before we hit the required level
        int farthestCompletedLevel = MasteryChallengeManager.Instance.GetFarthestCompletedLevel;

        LevelAccomplishment acc = new LevelAccomplishment();
        // Levels up to the farthest completed one report points; every other level gets an
        // empty accomplishment.
        if (levelIndex <= farthestCompletedLevel)
        {
            // dummy stars
            acc.Points = 1;
        }

        return acc;
    }

    public override void RemoveLevelData(LevelProxy levelProxy)
    {

    }

    public override double GetGateProgress(LevelProxy levelProxy)
    {
        return 0d;
    }
}
