/*
 * Turns Facebook requests that were sent successfully into game events and decides whether a
 * request is allowed. Key, life and tournament life requests each emit their own event, and other
 * request types emit nothing. Only key requests are limited: the player must be on a gate, and the
 * sender must not already have given a key for that gate.
 */
using VelviNia.Foundation;
using VelviNia.PuzzleGame.FacebookSDK;

namespace ElraTro.Facebook
{
    public class FacebookRequests
    {
        readonly GameEventManager gameEventManager;
        readonly GateManager gateManager;

        public FacebookRequests(GameEventManager gameEventManager, GateManager gateManager)
        {
            this.gameEventManager = gameEventManager;
            this.gateManager = gateManager;
        }

        public void SuccessfulFacebookRequestSent(FacebookRequestData data)
        {
            // Checked in order with is, so the first matching request type decides which event
            // carries the data.
            if (data is FacebookKeyRequestData)
                gameEventManager.Emit(GameEventType.FacebookKeyRequestFulfilled, data);
            else if (data is FacebookLifeRequestData)
                gameEventManager.Emit(GameEventType.FacebookLifeRequestFulfilled, data);
            else if (data is FacebookTournamentLifeRequestData)
                gameEventManager.Emit(GameEventType.FacebookTournamentLifeRequestFulfilled, data);
        }

        public bool IsFacebookRequestAllowed(FacebookRequestData request)
        {
            // Without a gate manager or a request, nothing is allowed.
            if (gateManager == null)
                return false;

            if (request == null)
                return false;

            if (request.RequestType == "key")
            {
                if (!gateManager.PlayerOnGate)
                    return false;

                // A sender who already gave a key to the player is refused.
                return !gateManager.IsUserAlreadyAGateKeyGiver(request.RequestSenderFacebookId);
            }

            // Request types other than "key" are always allowed.
            return true;
        }
    }
}
