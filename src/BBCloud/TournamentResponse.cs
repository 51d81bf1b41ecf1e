using System.Collections;
using System.Collections.Generic;

namespace BBCloud
{
	/// <summary>
	/// The server's answer about the player's tournament. JSON numbers arrive boxed as double, and
	/// missing keys read as "not joined", zero seconds and no scores.
	/// </summary>
	public class TournamentResponse : Cloud.Response
	{
		public bool Joined
		{
			get { return data.ContainsKey("joined") && (bool)data["joined"]; }
		}

		public TournamentRank Type
		{
			get { return (TournamentRank)ReadInt("type", 0); }
		}

		public int TournamentId
		{
			get { return ReadInt("tournamentId", -1); }
		}

		public int PeriodId
		{
			get { return ReadInt("periodId", -1); }
		}

		public bool ResultPresented
		{
			get { return data.ContainsKey("resultPresented") && (bool)data["resultPresented"]; }
		}

		/// <summary>
		/// Seconds until the joined tournament ends.
		/// </summary>
		public int EndsInSeconds
		{
			get { return ReadInt("endsIn", 0); }
		}

		/// <summary>
		/// Seconds until joining closes for the current period.
		/// </summary>
		public int ClosesInSeconds
		{
			get { return ReadInt("closesIn", 0); }
		}

		public List<TournamentCloudManager.Score> Scores
		{
			get
			{
				List<TournamentCloudManager.Score> scores = new List<TournamentCloudManager.Score>();
				ArrayList list = data["scores"] as ArrayList;
				if (list != null)
				{
					foreach (Hashtable entry in list)
					{
						scores.Add(JsonSerializer.HashtableToObject<TournamentCloudManager.Score>(entry));
					}
				}
				return scores;
			}
		}

		private int ReadInt(string key, int defaultValue)
		{
			if (!data.ContainsKey(key) || data[key] == null)
			{
				return defaultValue;
			}
			return System.Convert.ToInt32(data[key]);
		}
	}
}
