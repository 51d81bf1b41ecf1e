/*
 * Exposes the response's submitted flag, which must be stored as a boxed bool.
 */
namespace BBCloud
{
    public class ChallengeSubmitResponse : Cloud.Response
    {
        public bool Submitted
        {
            get
            {
                return (bool)data["submitted"];
            }
        }
    }
}
