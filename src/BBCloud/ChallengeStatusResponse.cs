using System.Collections;

namespace BBCloud
{
    public class ChallengeStatusResponse : Cloud.Response
    {
        public SocialChallengeManager.UserEntry UserEntry
        {
            get
            {
                // userEntry must be a JSON object, or this cast throws.
                Hashtable entry = (Hashtable)data["userEntry"];
                SocialChallengeManager.UserEntry userEntry = JsonSerializer.HashtableToObject<SocialChallengeManager.UserEntry>(entry);
                return userEntry;
            }
        }

        public int SecondsLeft
        {
            get
            {
                // JSON numbers arrive as double. A boxed double cannot be unboxed straight to int,
                // and the fraction is truncated.
                return (int)(double)data["secondsLeft"];
            }
        }
    }
}
