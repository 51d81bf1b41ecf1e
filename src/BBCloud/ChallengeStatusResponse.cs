/*
 * Reads a challenge status response: the user's entry and the secondsLeft number.
 */
using System.Collections;

namespace BBCloud
{
    public class ChallengeStatusResponse : Cloud.Response
    {
        public ChallengeManagerBase.UserEntry UserEntry
        {
            get
            {
                Hashtable entry = (Hashtable)data["userEntry"];
                return JsonSerializer.HashtableToObject<ChallengeManagerBase.UserEntry>(entry);
            }
        }

        public int SecondsLeft
        {
            get
            {
                // The number is boxed as a double, so it is unboxed to double first and then
                // truncated toward zero, so 12.9 becomes 12.
                return (int)(double)data["secondsLeft"];
            }
        }
    }
}
