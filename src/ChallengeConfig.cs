/*
 * Challenge section of the configuration: availability, level gate, duration and period. It also
 * holds non-public reward and expiration lists that only its two lookup methods read.
 */
using System;
using System.Collections.Generic;

public class ChallengeConfig
{
	[JsonSerializable("IsAvailable")]
	public bool IsAvailable { get; set; }

	[JsonSerializable("LevelNrRequiredForChallenge")]
	public int LevelNrRequiredForChallenge { get; set; }

	[JsonSerializable("DurationInMinutes")]
	public int DurationInMinutes { get; set; }

    [JsonSerializable("PeriodId")]
    public int PeriodId { get; set; }

    [JsonSerializable("Rewards", typeof(ChallengeRewardConfig))]
	List<ChallengeRewardConfig> Rewards { get; set; }

    [JsonSerializable("ExpirationDates", typeof(ChallengeExpirationConfig))]
    List<ChallengeExpirationConfig> ExpirationDates { get; set; }

	public ChallengeRewardConfig GetRewardConfig(int rank)
	{
		ChallengeRewardConfig reward = Rewards.Find ((ChallengeRewardConfig r) => r.Rank == rank);
		if(reward != null)
		{
			return reward;
		}
		// When no rank matches, it falls back to the first reward, which throws
		// ArgumentOutOfRangeException if the list is empty.
		return Rewards[0];
	}

    public DateTime GetExpirationDateForVersion(int version)
    {
        ChallengeExpirationConfig expiration = ExpirationDates.Find((ChallengeExpirationConfig e) => e.Version == version);
        if (expiration != null)
        {
            // ParseExact throws FormatException unless the text is exactly yyyy-MM-dd. The result
            // is at midnight with Kind Unspecified.
            return DateTime.ParseExact(expiration.ExpirationDate, "yyyy-MM-dd", null);
        }
        // A version with no entry gives the current UTC moment.
        return DateTime.UtcNow;
    }
}
