/*
 * Typed views over cloud response data. Each property reads a key from the inherited data
 * hashtable and turns the nested Hashtable or ArrayList into model objects through JsonSerializer.
 * Values are converted again on every access.
 */
using System.Collections;
using System.Collections.Generic;

namespace BBCloud
{
	public class UserSettingsResponse : Cloud.Response
	{
		public CloudUserSettings UserSettings
		{
			get
			{
				// The as-cast gives null when the key is missing or holds something other than a
				// Hashtable, so the property returns null rather than throwing.
				var userSettingsData = data["userSettings"] as Hashtable;
				if (userSettingsData != null)
				{
					return JsonSerializer.HashtableToObject<CloudUserSettings>(userSettingsData);
				}
				return null;
			}
		}
	}

	public class FriendsAndUserSettingsResponse : Cloud.Response
	{
		public IEnumerable<CloudUser> Friends
		{
		    get
		    {
                // The hard cast and foreach throw when "friends" is absent or of another type.
                // Because this is an iterator, that only happens once the caller starts
                // enumerating, and each enumeration converts again.
                var array = (ArrayList)data["friends"];
                foreach (Hashtable ht in array)
                {
                    yield return JsonSerializer.HashtableToObject<CloudUser>(ht);
                }
            }
		}

	    public IEnumerable<CloudUserSettings> Settings
	    {
	        get
	        {
                var array = (ArrayList)data["settings"];
                foreach (Hashtable ht in array)
                {
                    yield return JsonSerializer.HashtableToObject<CloudUserSettings>(ht);
                }
            }
	    }
	}

	public class LeaderboardsSubmitScoreResponse : Cloud.Response
	{
		public CloudScore Score
		{
			get
			{
				return JsonSerializer.HashtableToObject<CloudScore>((Hashtable)data["score"]);
			}
		}
	}

	public class LeaderboardsGetScoresResponse : Cloud.Response
	{
		public Dictionary<string/*id*/, List<CloudScore>> Scores
		{
			get
			{
				var result = new Dictionary<string/*id*/, List<CloudScore>>();

				// data is hash table, keyed on string of leaderboard id, value is list of cloud score 
				var scoresData = (Hashtable)data["scores"];
				foreach (DictionaryEntry kvp in scoresData)
				{
					var id = kvp.Key as string;
					int intId;
					// Entries whose key does not parse as an int are skipped. The parsed number is
					// written onto every score of that list: key "12" sets Leaderboard to 12 on
					// each score, while the dictionary stays keyed by the string "12".
					if (int.TryParse(id, out intId))
					{
						var scoresForBoard = JsonSerializer.ArrayListToGenericList<CloudScore>(kvp.Value as ArrayList);
						foreach(var score in scoresForBoard)
						{
							score.Leaderboard = intId;
						}
						result.Add(id, scoresForBoard);
					}
				}
				return result;
			}
		}
	}

	public class TournamentPresentResponse : TournamentResponse
	{
		public TournamentCloudManager.PresentResult PresentResult
		{
			// The stored object is unboxed as double and then narrowed to int before becoming the
			// enum. Unboxing a boxed double straight to int would throw.
			get { return (TournamentCloudManager.PresentResult) (int) (double) data["presentResult"]; }
		}
	}

}
