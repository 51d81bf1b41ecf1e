/*
 * Runs one challenge level: the start view, play, then on a win it submits the completion to the
 * challenge manager and shows the result view, and on a loss it takes a life and shows the fail
 * view. The choice made in those views becomes the init data for the challenge map, which the flow
 * returns to unless the player backs out of the start view.
 */
using System.Collections;
using System.Collections.Generic;
using VelviNia.Foundation;
using VelviNia.Validation;

/// <summary>
///     Simple flow for handling playing a level, showing level related views, collection a scores and showing post
///     game UI flows
/// </summary>
public class ChallengeLevelGameFlow : GameFlow
{
    public override void StartFlow(LevelFlowParameters data, System.Action onFlowEndCallback = null)
    {
        levelProxy = data.levelProxy;
        // Set before base.StartFlow receives data; this flow shows its own result and fail views
        // instead.
        data.showLevelAftermath = false;
        base.StartFlow(data, onFlowEndCallback);
        // When in a flow, the challenge metadata is sometimes zero-initialized;
        // we need to set the current index separately from the levelMetaData.
        ChallengeManagerBase.Instance.PlayingDotId = data.levelIndex;
    }

    protected override IEnumerator DoGameFlow()
    {

        //Preparation
        UIViewManager.UIViewState levelStartView = UIViewManager.Instance.ShowView<LevelStartView>(new object[] { data });
        yield return levelStartView.WaitForClose();
        LevelStartView.LevelStartViewReturnAction actionResult = (LevelStartView.LevelStartViewReturnAction) levelStartView.ClosingResult;
        // Backing out here also skips the map transition at the end of the routine.
        if (actionResult == LevelStartView.LevelStartViewReturnAction.Back)
        {
            yield break; //User quit during level start view, exit gracefully
        }


        //Show the actual level, wait for completion
        GameView.GameResult gameResult = new GameView.GameResult();
        yield return WaitForLevelPlayed(result =>
        {
            gameResult = result;
        });

        MapViewBase.MapViewInitData initData = null;
        // This level supplies the gate index submitted on a win and the next level handed to the
        // map.
        LevelProxy group = Database.ChallengeLevels.GetLevel(data.levelIndex);

        if (gameResult.GameResultType == GameView.GameResult.ResultType.Won)
        {

            data.points = gameResult.points;
            data.numberOfStars = gameResult.stars;

            UIViewManager.UIViewState vs = UIViewManager.Instance.ShowView<ProgressView>( new object[] { "Submitting..." } );
            // A failed submission is not retried here: the gate index and client challenge version
            // are persisted as unsubmitted, and the flow continues to the result view either way.
            yield return ChallengeManagerBase.Instance.SubmitLevelCompleted(((GateMetaData) group.LevelMetaData).gateIndex, false, error =>
            {
                if (error != null)
                {
                    ChallengeManagerBase.Instance.SetPersistedUnsubmittedLevelCompleted(((GateMetaData)group.LevelMetaData).gateIndex);
                    ChallengeManagerBase.Instance.SetPersistedChallengeVersionForUnsubmittedLevelCompleted(ChallengeManagerBase.ClientChallengeVersion);
                }
            });
            // The flow closes the progress view itself once the submit returns and waits for it,
            // so the result view opens afterwards.
            vs.View.Close(0);
            yield return vs.WaitForClose();

            // Show the win flow popup
            data.subtitleText = string.Empty;
            UIViewManager.UIViewState levelResultView = UIViewManager.Instance.ShowView<LevelResultView>(new object[] { data });
            yield return levelResultView.WaitForClose();
            LevelResultView.LevelResultAction winResult = (LevelResultView.LevelResultAction)levelResultView.ClosingResult;
            // Back passes LevelProxy.Invalid and the next level, PlayNext passes the next level
            // twice, and any other result leaves initData null.
            if (winResult == LevelResultView.LevelResultAction.Back)
            {
                initData = new MapViewBase.MapViewInitData(LevelProxy.Invalid, group.NextLevel, GameFlow.LevelType.Challenge.ToString(), true);
            }
            else if (winResult == LevelResultView.LevelResultAction.PlayNext)
            {
                initData = new MapViewBase.MapViewInitData(group.NextLevel, group.NextLevel, GameFlow.LevelType.Challenge.ToString(), true);
            }
        }
        else
        {
            // A loss always costs a life; any other result that is not a win costs one only if a
            // move was made.
            if (gameResult.GameResultType == GameView.GameResult.ResultType.Lost)
            {
                ManagerRepository.Get<LivesManager>().UseLife();
                // Show the level fail window
                UIViewManager.UIViewState levelFailedView = UIViewManager.Instance.ShowView<LevelFailedView>(new object[] { data });
                yield return levelFailedView.WaitForClose();
                LevelFailedView.LevelResultAction failedResult = (LevelFailedView.LevelResultAction)levelFailedView.ClosingResult;
                // Back keeps initData null, while Replay passes the same level twice with the last
                // flag false.
                if (failedResult == LevelFailedView.LevelResultAction.Back)
                {
                }
                else if (failedResult  == LevelFailedView.LevelResultAction.Replay)
                {
                    initData = new MapViewBase.MapViewInitData(group, group, GameFlow.LevelType.Challenge.ToString(), false);
                }
            }
            else if (gameResult.anyMoveMade)
            {
                ManagerRepository.Get<LivesManager>().UseLife();
            }
        }

        // initData may still be null here.
        TransitionAnimation.TransitionToView<ChallengeMapView>( new object[] { initData } );
    }

}
