/*
 * Typed view over a star tournament cloud response: the player's own entry, competitor entries and
 * users, a feature ID, a present result and two timing values. Every getter reads data again and
 * builds new objects on each access.
 */
using System.Collections;
using System.Collections.Generic;
using VelviNia.PuzzleGames.StarTournament;

namespace BBCloud
{
    public class StarToutnamentResponse : Cloud.Response
    {
        public StarTournamentManagerBase.Entry Entry
        {
            get
            {
                return JsonSerializer.HashtableToObject<StarTournamentManagerBase.Entry>((Hashtable)data["entry"]);
            }
        }

        public List<StarTournamentManagerBase.Entry> Entries
        {
            get
            {
                var competitors = (Hashtable)data["competitors"];
                // A missing or empty competitors table gives null rather than an empty list, so
                // callers must check for null. Users behaves the same way.
                if (competitors == null || competitors.Count <= 0)
                {
                    return null;
                }

                var starTournamentEntryList = new List<StarTournamentManagerBase.Entry>();
                // Entries and users come from separate arrays in competitors and are read
                // independently.
                var arr = (ArrayList)competitors["entries"];
                foreach (Hashtable entry in arr)
                {
                    starTournamentEntryList.Add(JsonSerializer.HashtableToObject<StarTournamentManagerBase.Entry>(entry));
                }

                return starTournamentEntryList;
            }
        }

        public List<CloudUser> Users
        {
            get
            {
                var competitors = (Hashtable)data["competitors"];
                if (competitors == null || competitors.Count <= 0)
                {
                    return null;
                }
                var users = new List<CloudUser>();
                var arr = (ArrayList)competitors["users"];
                foreach (Hashtable entry in arr)
                {
                    var user = JsonSerializer.HashtableToObject<CloudUser>(entry);
                    users.Add(user);
                }
                return users;
            }
        }

        public string FeatureId
        {
            get
            {
                return (string)data["featureId"];
            }
        }

        public StarTournamentManagerBase.PresentResult PresentResult
        {
            get
            {
                // The value goes from double to int to enum, and the enum cast accepts any int,
                // whether or not it names a member.
                return (StarTournamentManagerBase.PresentResult)(int)(double)data["presentResult"];
            }
        }

        public int StarTournamentEndsInSeconds
        {
            get
            {
                // Truncates toward zero, so 90.7 becomes 90. closeAt below is read the same way.
                return (int)(double)data["endAt"];
            }
        }

        public int StarTournamentClosesInSeconds
        {
            get
            {
                return (int)(double)data["closeAt"];
            }
        }
    }
}
