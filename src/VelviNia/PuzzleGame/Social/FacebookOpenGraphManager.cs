/*
 * Posts social Open Graph stories about beating a friend, finishing a level, finishing a
 * tournament level and placing in a tournament. Each method is a coroutine that picks an action,
 * an object type and an object reference, builds a string parameter dictionary, and yields the
 * FacebookClient coroutine taken from ManagerRepository, which reports its result through the
 * caller's callback. Start and end times are the same UTC instant. The tournament story selects
 * its object id from the fixed fields by rank and placement.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using VelviNia.FeatureManager;
using VelviNia.Foundation;
using UnityEngine;

namespace VelviNia.PuzzleGame.Social
{
    public class FacebookOpenGraphManager   
    {
        /// <summary>
        /// Object ids for the tournament story, chosen in PostCompleteTournamentStory by rank and
        /// by placement 1, 2, 3 or any other.
        /// </summary>
        private string CompleteBronzeTournamentFirstPlace   = "1489445371350432";
        private string CompleteBronzeTournamentSecondPlace  = "1505568926423520";
        private string CompleteBronzeTournamentThirdPlace   = "903632833050218";
        private string CompleteBronzeTournamentHonorableMention = "860363394077350";
        private string CompleteSilverTournamentFirstPlace   = "551960028285453";
        private string CompleteSilverTournamentSecondPlace  = "1661302140823434";
        private string CompleteSilverTournamentThirdPlace   = "986279994725701";
        private string CompleteSilverTournamentHonorableMention = "1577498629207844";
        private string CompleteGoldTournamentFirstPlace     = "1512333702413814";
        private string CompleteGoldTournamentSecondPlace    = "174875152854087";
        private string CompleteGoldTournamentThirdPlace     = "1676425749261533";
        private string CompleteGoldTournamentHonorableMention = "912802642121057";
        
        
        public System.Collections.IEnumerator PostBeatFriendStory(
            string levelNr, int score, int friendScore, string friendId,
            Action<object> callback)
        {
            var start = DateTime.UtcNow;
            // End equals start, so both timestamps show the same moment, formatted without a zone
            // suffix.
            var end = start; 

            // Looked up on every call, so a client registered later is still found.
            var fbClient = ManagerRepository.Get<FacebookClient>();

            // The object is the friend id itself. Scores are sent as invariant-free int strings,
            // and explicit sharing is always the literal "true".
            yield return fbClient.PostOpenGraphStoryCr(
                "beat", "profile", friendId,
                new Dictionary<string, string>
                {
                    {"level_number", levelNr}, {"score", score.ToString()},
                    {"friend_score", friendScore.ToString()}, 
                    {"start_time", start.ToString("yyyy-MM-ddTHH:mm:ss")},
                    {"end_time", end.ToString("yyyy-MM-ddTHH:mm:ss")},
                    {"fb:explicitly_shared", "true"}
                },
                callback);
        }

        public System.Collections.IEnumerator PostCompleteLevelStory(
            string levelNr, int starAmount, string levelType, bool explicitlyShared,
            Action<object> callback)
        {
            var start = DateTime.UtcNow;
            var end = start;
            // The object is a URL on the game's cloud server that carries the level number, star
            // count and level type as query values.
            var url = Constants.CLOUD_URL + string.Format ("/facebook/og/level?level_num={0}&num_stars={1}&level_type={2}",
                levelNr, starAmount, levelType);

            var fbClient = ManagerRepository.Get<FacebookClient>();

            // bool.ToString gives "True" or "False", unlike the lowercase literal in
            // PostBeatFriendStory.
            yield return fbClient.PostOpenGraphStoryCr(
                "complete", "level", url,
                new Dictionary<string, string>
                {
                    {"start_time", start.ToString("yyyy-MM-ddTHH:mm:ss")},
                    {"end_time", end.ToString("yyyy-MM-ddTHH:mm:ss")},
                    { "fb:explicitly_shared", explicitlyShared.ToString() }
                },
                callback);
        }
        
        public System.Collections.IEnumerator PostCompleteTournamentLevelStory(
            string levelNr, int score, string levelType, string tournamentRank, bool explicitlyShared,
            Action<object> callback)
        {
            var start = DateTime.UtcNow;
            var end = start;
            // The same rank string goes into the URL as tournament_type and into the parameters as
            // tournament_rank.
            var url = Constants.CLOUD_URL
                + string.Format ("/facebook/og/tournamentlevel?level_num={0}&level_type={1}&tournament_type={2}",
                    levelNr, levelType, tournamentRank);

            var fbClient = ManagerRepository.Get<FacebookClient> ();

            yield return fbClient.PostOpenGraphStoryCr(
                "complete", "tournamentlevel", url,
                new Dictionary<string, string>
                {
                    { "score", score.ToString() },
                    { "tournament_rank", tournamentRank },
                    { "start_time", start.ToString("yyyy-MM-ddTHH:mm:ss") },
                    { "end_time", end.ToString("yyyy-MM-ddTHH:mm:ss") },
                    { "fb:explicitly_shared", explicitlyShared.ToString() }
                },
                callback);
        }

        public System.Collections.IEnumerator PostCompleteTournamentStory(
            int placement, TournamentRank tournamentRank, bool explicitlyShared, Action<object> callback)
        {
            var start = DateTime.UtcNow;
            var end = start;

            string storyObjectId = string.Empty;
            switch (tournamentRank)
            {
                case TournamentRank.Bronze:
                    // Placements 1 to 3 get their own ids; every other value, including 0 and
                    // negatives, falls to the honorable mention.
                    switch (placement)
                    {
                        case (1):
                            storyObjectId = CompleteBronzeTournamentFirstPlace;
                            break;
                        case (2):
                            storyObjectId = CompleteBronzeTournamentSecondPlace;
                            break;
                        case (3):
                            storyObjectId = CompleteBronzeTournamentThirdPlace;
                            break;
                        default:
                            storyObjectId = CompleteBronzeTournamentHonorableMention;
                            break;
                    }
                    break;
                    
                case TournamentRank.Silver:
                    switch (placement)
                    {
                        case (1):
                            storyObjectId = CompleteSilverTournamentFirstPlace;
                            break;
                        case (2):
                            storyObjectId = CompleteSilverTournamentSecondPlace;
                            break;
                        case (3):
                            storyObjectId = CompleteSilverTournamentThirdPlace;
                            break;
                        default:
                            storyObjectId = CompleteSilverTournamentHonorableMention;
                            break;
                    }
                    break;
                                
                case TournamentRank.Gold:
                    switch (placement)
                    {
                        case (1):
                            storyObjectId = CompleteGoldTournamentFirstPlace;
                            break;
                        case (2):
                            storyObjectId = CompleteGoldTournamentSecondPlace;
                            break;
                        case (3):
                            storyObjectId = CompleteGoldTournamentThirdPlace;
                            break;
                        default:
                            storyObjectId = CompleteGoldTournamentHonorableMention;
                            break;
                    }
                    break;
                default:
                    // For a rank other than Bronze, Silver or Gold the story is still posted, with
                    // an empty object id.
                    storyObjectId = string.Empty;
                    break;
            }
            
            

            var fbClient = ManagerRepository.Get<FacebookClient> ();

            // The placement is sent through ToOrdinalAsString, and the rank as its enum name, such
            // as Gold.
            yield return fbClient.PostOpenGraphStoryCr(
                "complete", "tournament", storyObjectId,
                new Dictionary<string, string>
                {
                    {"placement", placement.ToOrdinalAsString()},
                    { "tournament_rank", tournamentRank.ToString() }, 
                    {"start_time", start.ToString("yyyy-MM-ddTHH:mm:ss")},
                    {"end_time", end.ToString("yyyy-MM-ddTHH:mm:ss")},
                    { "fb:explicitly_shared", explicitlyShared.ToString() }
                },
                callback);
        }
    }
}
