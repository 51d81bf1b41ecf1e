/*
 * Debug panel for driving the tournament cloud manager by hand. Each button starts a manager
 * coroutine on the shared fiber pool. Every callback writes the error text, or an empty string on
 * success, into lastError. Update shows that text each frame along with the joined tournament's
 * type and time left. The leaderboard buttons set the index that the score submit and log actions
 * use.
 */
using Synetro.TilePuzzleEngine.ResultActions;
using VelviNia.Analytics;
using VelviNia.Foundation;
using VelviNia.PuzzleGameLogic.Views;
using UnityEngine;

public class TournamentTestView : UIView
{
    /// <summary>
    /// Zero-based leaderboard index: Leaderboard1Clicked sets 0 and Leaderboard6Clicked sets 5.
    /// </summary>
    private int activeLeaderboard = 0;

    /// <summary>
    /// Null until the first callback runs; empty after a success.
    /// </summary>
    private string lastError = null;

    public UILabel tournamentTypeLabel = null;
    public UILabel tournamentEndsInLabel = null;
    public UILabel lastErrorLabel = null;

    private void ButtonCloseClicked(UIEvent e)
    {
        Close(Result.Back);
    }

    private void UpdateStatusClicked(UIEvent e)
    {
        var tcm = ManagerRepository.Get<TournamentCloudManager>();
        FiberCtrl.Pool.Run(tcm.UpdateStatus(
            (error) =>
        {
            if (error != null)
            {
                lastError = error.ToString();
            }
            else
            {
                lastError = string.Empty;
            }
        }));
    }

    void Join(TournamentCloudManager.Type type)
    {
        var tcm = ManagerRepository.Get<TournamentCloudManager>();
        FiberCtrl.Pool.Run(tcm.Join(type, 
            (error) =>
        {
            if (error != null)
            {
                lastError = error.ToString();
            }
            else
            {
                lastError = string.Empty;
            }
        }));
    }

    private void JoinBronzeClicked(UIEvent e)
    {
        Join(TournamentCloudManager.Type.Bronze);
    }

    private void JoinSilverClicked(UIEvent e)
    {
        Join(TournamentCloudManager.Type.Silver);
    }

    private void JoinGoldClicked(UIEvent e)
    {
        Join(TournamentCloudManager.Type.Gold);
    }

    private void SubmitNewBestClicked(UIEvent e)
    {
        var tcm = ManagerRepository.Get<TournamentCloudManager>();
        // Submits the player's current score plus one on the active leaderboard, e.g. 120 becomes
        // 121.
        var score = tcm.GetMyLeaderboardScore(activeLeaderboard);
        var currentBest = score.score;
        FiberCtrl.Pool.Run(tcm.SubmitScore(activeLeaderboard, currentBest + 1,
            (error) =>
        {
            if (error != null)
            {
                lastError = error.ToString();
            }
            else
            {
                lastError = string.Empty;
            }
        }));
    }

    private void SubmitNewClicked(UIEvent e)
    {
        var tcm = ManagerRepository.Get<TournamentCloudManager>();
        // Submits the current score minus one, e.g. 120 becomes 119.
        var score = tcm.GetMyLeaderboardScore(activeLeaderboard);
        var currentBest = score.score;
        FiberCtrl.Pool.Run(tcm.SubmitScore(activeLeaderboard, currentBest - 1,
            (error) =>
        {
            if (error != null)
            {
                lastError = error.ToString();
            }
            else
            {
                lastError = string.Empty;
            }
        }));
    }

    private void UpdateClicked(UIEvent e)
    {
        var tcm = ManagerRepository.Get<TournamentCloudManager>();
        FiberCtrl.Pool.Run(tcm.Update());
    }

    private void LogLeaderboardScoresClicked(UIEvent e)
    {
        var tcm = ManagerRepository.Get<TournamentCloudManager>();
        var scores = tcm.GetSortedLeaderboardScores(activeLeaderboard);
        string str = string.Empty;
        foreach (TournamentCloudManager.Score score in scores)
        {
            str += score.ToString() + ",";
        }
    }

    private void LogOverallScoresClicked(UIEvent e)
    {
        var tcm = ManagerRepository.Get<TournamentCloudManager>();
        var scores = tcm.SortedOverallScores;
        string str = string.Empty;
        foreach (TournamentCloudManager.Score score in scores)
        {
            str += score.ToString() + ",";
        }
    }

    private void Leaderboard1Clicked(UIEvent e)
    {
        this.activeLeaderboard = 0;
    }

    private void Leaderboard2Clicked(UIEvent e)
    {
        this.activeLeaderboard = 1;
    }

    private void Leaderboard3Clicked(UIEvent e)
    {
        this.activeLeaderboard = 2;
    }

    private void Leaderboard4Clicked(UIEvent e)
    {
        this.activeLeaderboard = 3;
    }

    private void Leaderboard5Clicked(UIEvent e)
    {
        this.activeLeaderboard = 4;
    }

    private void Leaderboard6Clicked(UIEvent e)
    {
        this.activeLeaderboard = 5;
    }

    private void ResetStateClicked(UIEvent e)
    {
        ManagerRepository.Get<TournamentCloudManager>().Reset();
    }

    void Update()
    {

        var tcm = ManagerRepository.Get<TournamentCloudManager>();
        // Skips the frame when no manager is registered.
        if (tcm == null)
            return;
        lastErrorLabel.text = lastError != null ? lastError : string.Empty;

        if (tcm.TournamentJoined)
        {
            tournamentTypeLabel.text = "In " + tcm.TournamentType.ToString() + " Tournament";
            var diff = tcm.TournamentUtcEndTime - System.DateTime.UtcNow;
            
            // More than a day left shows whole days only, e.g. 1 day 3 h reads "1 day(s)";
            // otherwise the hour, minute and second parts are shown, e.g. 2 h 4 m 9 s reads
            // "02:04:09".
            if (diff.Days > 0)
            {
                tournamentEndsInLabel.text = (diff.Days) + " day(s)";
            }
            else
            {
                tournamentEndsInLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", diff.Hours, diff.Minutes, diff.Seconds);
            }
        }
        else
        {
            tournamentTypeLabel.text = "Not in a tournament";
            tournamentEndsInLabel.text = "00:00:00";
        }
    }
}
