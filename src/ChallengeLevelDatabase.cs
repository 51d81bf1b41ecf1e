/*
 * Challenge level database that persists nothing: Save and RemoveLevelData do nothing, level data
 * is a fresh zeroed record, and all levels share one key. It also chooses a dot's child level and
 * ranks reward chests.
 */
using P31RestKit;
using VelviNia.PuzzleGame.Analytics;
using UnityEngine;

public class ChallengeLevelDatabase : LevelDatabase
{
	public ChallengeLevelDatabase()
	{
	}

	public override LevelProxy GetLevel(int levelIndex)
	{
		return new LevelProxy(this, new int[] { levelIndex });
	}

	public override string GetAnalyticsDescriptor()
	{
		return "challenge";
	}

	public override string GetPersistedKey(LevelProxy levelProxy)
	{
		return "DummyEntryChallenge";
	}

	public override void Save()
	{
	}

	public override ILevelAccomplishment GetLevelData(bool createIfNotExisting, LevelProxy levelProxy)
	{
		return new LevelAccomplishment
		{
			Stars = 0, 
			Points = 0
		};
	}

	public override void RemoveLevelData(LevelProxy levelProxy)
	{
	}

	public override double GetGateProgress(LevelProxy levelProxy)
	{
		GateMetaData gateMetaData = levelProxy.LevelMetaData as GateMetaData;
		if (gateMetaData != null)
		{
			return 0.1;
		}
		return 0.0;
	}

    public LevelProxy GetChallengeLevel(int challengeDotId)
    {
        const int offset = 21;

        challengeDotId = Mathf.Clamp(challengeDotId, 0, Database.ChallengeLevels.NumberOfAvailableLevels - 1);

        var group = GetLevel(challengeDotId);

        var groupAsset = (LevelGroupAsset)group.LevelAsset;

        // Example: version 25 in a group of 3 levels gives 25 - 21 = 4, then 4 % 3 = 1, so child 1
        // is chosen.
        var index = ChallengeManagerBase.ClientChallengeVersion - offset;

        // The remainder keeps the dividend's sign, so version 19 gives -2 and the clamp raises it
        // to 0. A group with zero levels throws DivideByZeroException.
        index %= groupAsset.NumberOfAvailableLevels;

        index = Mathf.Clamp(index, 0, groupAsset.NumberOfAvailableLevels - 1);

        return group.CreateChildProxy(index);
    }

	/// <summary>
	/// A chest's number is its rank, so ChallengeGateDot reads DotId - HumanNumber as the last
	/// level before it.
	/// </summary>
	public override int GetHumanNumber(LevelProxy levelProxy)
	{
		return levelProxy.LevelMetaData is RewardLevelMetaData ? GetChestRankFromIndex(levelProxy.Index) : base.GetHumanNumber(levelProxy);
	}

	public int GetChestRankFromIndex(int index)
	{
		int challengeRank = 0;
		// Reward levels are counted in index order, so ranks start at 1. With rewards at indexes 3
		// and 7, index 7 gets rank 2.
		for (int i = 0; i < LevelStubs.Count; i++)
		{
			if (GetLevel(i).LevelMetaData is RewardLevelMetaData)
			{
				challengeRank++;
				if (i == index)
				{
					return challengeRank;
				}
			}
		}
		// An index that is not a reward level runs to the end of the loop and gets the total
		// reward count.
		return challengeRank;
	}
}
