using System.Collections;

namespace BBCloud
{
    public class ChallengeReseatResponse : Cloud.Response
    {
        public ChallengeManagerBase.UserEntry UserEntry
        {
            get
            {
                // Each read parses a new UserEntry from the hashtable.
                Hashtable entry = (Hashtable)data["userEntry"];
                ChallengeManagerBase.UserEntry userEntry = JsonSerializer.HashtableToObject<ChallengeManagerBase.UserEntry>(entry);
                return userEntry;
            }
        }
    }
}
