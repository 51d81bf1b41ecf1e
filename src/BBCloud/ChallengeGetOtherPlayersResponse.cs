/*
 * Wraps a cloud response about other challenge players and turns its entries and users arrays into
 * typed lists. Each getter parses data again and returns a new list on every access.
 */
using System.Collections;
using System.Collections.Generic;

namespace BBCloud
{
    public class ChallengeGetOtherPlayersResponse : Cloud.Response
    {
        public List<ChallengeManagerBase.OtherPlayerEntry> Entries
        {
            get
            {
                var res = new List<ChallengeManagerBase.OtherPlayerEntry>();
                ArrayList list = (ArrayList)data["entries"];
                // Every array element must be a Hashtable, because the foreach cast throws
                // InvalidCastException on any other element type.
                foreach (Hashtable e in list)
                {
                    var entry = JsonSerializer.HashtableToObject<ChallengeManagerBase.OtherPlayerEntry>(e);
                    res.Add(entry);
                }
                return res;
            }
        }

        public List<CloudUser> Users
        {
            get
            {
                var res = new List<CloudUser>();
                ArrayList list = (ArrayList)data["users"];
                foreach (Hashtable e in list)
                {
                    var user = JsonSerializer.HashtableToObject<CloudUser>(e);
                    res.Add(user);
                }
                return res;
            }
        }
    }
}
