using Synetro;

/// <summary>
/// What identifies the running social challenge: its period from the ChallengeConfig, replaced by
/// the server's once a status has been read.
/// </summary>
public class SocialChallengeMetaData
{
	private int periodId = -1;

	public int PeriodId
	{
		get { return periodId >= 0 ? periodId : ConfigurationManager.Get<ChallengeConfig>().PeriodId; }
		set { periodId = value; }
	}
}
