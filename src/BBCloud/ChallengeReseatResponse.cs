using System.Collections;

namespace BBCloud
{
    public class ChallengeReseatResponse : Cloud.Response
    {
        public SocialChallengeManager.UserEntry UserEntry
        {
            get
            {
                // Each read parses a new UserEntry from the hashtable.
                Hashtable entry = (Hashtable)data["userEntry"];
                SocialChallengeManager.UserEntry userEntry = JsonSerializer.HashtableToObject<SocialChallengeManager.UserEntry>(entry);
                return userEntry;
            }
        }
    }
}
