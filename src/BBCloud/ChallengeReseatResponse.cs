/*
 * Exposes the response's userEntry table as a typed UserEntry, converted again on every read of
 * the property.
 */
using System.Collections;

namespace BBCloud
{
    public class ChallengeReseatResponse : Cloud.Response
    {
        public ChallengeManagerBase.UserEntry UserEntry
        {
            get
            {
                Hashtable entry = (Hashtable)data["userEntry"];
                return JsonSerializer.HashtableToObject<ChallengeManagerBase.UserEntry>(entry);
            }
        }
    }
}
