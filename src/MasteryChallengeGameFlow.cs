/*
 * Runs one challenge level: a start view, the level itself, then a result view and a switch back
 * to the challenge map. A win records progress, and a loss, or a quit after a move, spends a life.
 */
using System;
using System.Collections;
using Synetro;
using Synetro.UI;
using VelviNia.Foundation;

public class MasteryChallengeGameFlow : GameFlow
{
    public MasteryChallengeGameFlow()
    {
    }

    /// <summary>
    /// The data is adjusted before base.StartFlow so the base flow sees the challenge level type
    /// and no aftermath.
    /// </summary>
    public override void StartFlow(GameFlow.LevelFlowParameters data, Action onFlowEndCallback = null)
    {
        levelProxy = data.levelProxy;
        data.showLevelAftermath = false;
        data.levelType = GameFlow.LevelType.MasteryChallenge;
        base.StartFlow(data, onFlowEndCallback);
    }

    protected override IEnumerator DoGameFlow()
    {
        UIViewManager.UIViewState levelStartView = UIViewManager.Instance.ShowView<MasteryChallengeLevelStartView>(data);
        yield return levelStartView.WaitForClose();

        // A closing result of 0 from the start view ends the flow with no level played and no view
        // switch.
        int actionResult = (int)levelStartView.ClosingResult;
        if (actionResult == 0)
        {
            yield break;
        }

        GameView.GameResult gameResult = new GameView.GameResult();
        yield return WaitForLevelPlayed((result) => { gameResult = result; });

        // A win records progress first, so GetNextLevel, read after the completed view closes,
        // already points past the won level.
        if (gameResult.GameResultType == GameView.GameResult.ResultType.Won)
        {
            MasteryChallengeManager.Instance.LevelCompleted(data.levelProxy);

            yield return UIViewManager.Instance.ShowView<MasteryChallengeLevelCompletedView>(data).WaitForClose();

            var mapData = new MapViewBase.MapViewInitData(MasteryChallengeManager.Instance.GetNextLevel, MasteryChallengeManager.Instance.GetNextLevel, data.levelType.ToString(), true);
            UIViewManager.Instance.FadeAndSwitchView<MasteryChallengeBusyBeeMapView>(mapData);
        }
        else if (gameResult.GameResultType == GameView.GameResult.ResultType.Lost)
        {
            ManagerRepository.Get<LivesManager>().UseLife();

            UIViewManager.UIViewState levelFailedVS = UIViewManager.Instance.ShowView<MasteryChallengeLevelFailedView>(data);
            yield return levelFailedVS.WaitForClose();

            // Close passes Invalid as the first map argument and the played level as the second,
            // while Replay passes the played level for both. Any other choice switches no view.
            var failedResult = (LevelFailedView.LevelResultAction)levelFailedVS.ClosingResult;
            if (failedResult == LevelFailedView.LevelResultAction.Close)
            {
                var closeMapData = new MapViewBase.MapViewInitData(LevelProxy.Invalid, data.levelProxy, data.levelType.ToString(), false);
                UIViewManager.Instance.FadeAndSwitchView<MasteryChallengeBusyBeeMapView>(closeMapData);
            }
            else if (failedResult == LevelFailedView.LevelResultAction.Replay)
            {
                var replayMapData = new MapViewBase.MapViewInitData(data.levelProxy, data.levelProxy, data.levelType.ToString(), false);
                UIViewManager.Instance.FadeAndSwitchView<MasteryChallengeBusyBeeMapView>(replayMapData);
            }
        }
        else
        {
            // When the level is neither won nor lost, a life is spent only if a move was made, and
            // the map opens without init data.
            if (gameResult.anyMoveMade)
            {
                ManagerRepository.Get<LivesManager>().UseLife();
            }

            UIViewManager.Instance.FadeAndSwitchView<MasteryChallengeBusyBeeMapView>();
        }
    }
}
