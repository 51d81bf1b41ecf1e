/*
 * Shows the tournament leaderboard for a level in a list panel, with loading, error and empty
 * states. When a tournament is active, Initialize starts UpdateScoresCr on a manually stepped
 * fiber that Update advances. UpdateScoresCr refreshes TournamentCloudManager, reads the sorted
 * scores and rebuilds the rows. Entries with no positive score are left out, and the panel scrolls
 * to the player's row or the first row.
 */
using System.Collections.Generic;

using Buildings;

using Fibers;

using VelviNia.Foundation;

using UnityEngine;
using UnityEngine.SocialPlatforms;

public class TournamentLevelScoreList : LevelScoreListBase
{
    public GameObject elementPrefab;

    public GameObject loadingPivot;
    public GameObject connectingErrorPivot;

    public GameObject noScoresYet;

    public UILabel connectionErrorLabel;

    private int levelID;

    /// <summary>
    /// Manual-bucket fiber, recreated in OnEnable and advanced only by Update, so Initialize must
    /// run after OnEnable.
    /// </summary>
    private Fiber fiber;

    private void OnEnable()
    {
        this.fiber = new Fiber(FiberBucket.Manual);
    }

    private void Start()
    {
        this.connectingErrorPivot.SetActive(false);
        this.noScoresYet.SetActive(false);
        // Loading shows only while a tournament is active, since only then does Initialize fetch
        // scores.
        this.loadingPivot.SetActive(ManagerRepository.Get<TournamentCloudManager>().TournamentActive);
    }

    public override void Initialize(int levelID)
     {
        this.levelID = levelID;
        if (ManagerRepository.Get<TournamentCloudManager>().TournamentActive)
        {
            this.fiber.Start(this.UpdateScoresCr());
        }
     }

    public override void StopFibers()
    {
        if (this.fiber != null)
        {
            this.fiber.Terminate();
        }
    }

    private void Update()
    {
        if (this.fiber != null)
        {
            this.fiber.Step();
        }
    }

    private System.Collections.IEnumerator UpdateScoresCr()
    {
        yield return ManagerRepository.Get<TournamentCloudManager>().Update();

        var scores = ManagerRepository.Get<TournamentCloudManager>().GetSortedLeaderboardScores(levelID);
        if (scores != null)
        {
            this.UpdateScores(scores);
            this.loadingPivot.SetActive(false);
        }
        else
        {
            // No scores came back: the connection error shows in UpdateScores.
            this.loadingPivot.SetActive(false);
            this.UpdateScores(scores);
        }
    }

    private void UpdateScores(List<TournamentCloudManager.Score> scores)
    {
        // Null means the refresh failed, while an empty list shows the empty state.
        if (scores == null)
        {
            this.connectingErrorPivot.SetActive(true);
            this.noScoresYet.SetActive(false);
            this.connectionErrorLabel.text = L._("Something went wrong!");
            return;
        }

        var panel = this.GetComponent<UIListPanel>();
        panel.DestroyAllContent();

        if (scores.Count == 0)
        {
            this.noScoresYet.SetActive(true);
        }
        else
        {
            this.connectingErrorPivot.SetActive(false);
            this.noScoresYet.SetActive(false);

            var position = new Vector2(0, 0);
            var elementSize = new Vector2(0, 0);

            int rowCount = 0;
            panel.BeginAdding();
            for (int i = 0; i < scores.Count; i++)
            {
                // Non-positive scores get no row, but rank and position still use the full-list
                // index, so if index 0 is skipped the first shown row reads "2.".
                if (scores[i].score <= 0)
                {
                    continue;
                }

                rowCount += 1;
                var go = GameObject.Instantiate(this.elementPrefab);
                go.SetActive(true);
                panel.AddToContent(go.GetComponent<UIElement>());

                var item = go.GetComponent<TournamentLevelScoreItem>();
                item.Initialize(scores[i], i + 1);

                var isMe = false;
                var deviceId = cloudClient.HasValidDevice ? cloudClient.CachedDevice.CloudId : string.Empty;
                var userId = cloudClient.HasValidUser ? cloudClient.CachedMe.CloudId : string.Empty;
                // Uses the same ownership test that TournamentLevelScoreItem uses for its own
                // marker, with empty ids when the device or user is missing.
                if (scores[i].IsOwnedByDeviceOrUser(deviceId, userId))
                {
                    isMe = true;
                }

                // The first entry sets the scroll target and the player's entry overrides it;
                // position x is width times index, for example 100 times 3 = 300.
                if (isMe || i == 0)
                {
                    position = new Vector2(item.GetElementSize().x * i, go.transform.localPosition.y);
                    elementSize = item.GetElementSize();
                }

                item.AppearInPanel();
            }

            panel.EndAdding();

            // If every entry was skipped, nothing is scrolled and the empty state shows instead.
            if (rowCount > 0)
            {
                Vector2 startPosition = new Vector2();
                // Scrolls first to the end of the content, then centres the chosen row: a 100-wide
                // row at x 300 gives -350.
                startPosition.x = -Mathf.Max(0, panel.TotalContentSize.x - (panel.Size.x)) - (panel.Size.x * 0.5f);
                startPosition.y = -panel.TotalContentSize.y * 0.5f;
                panel.SetScroll(startPosition);

                panel.SetScroll(new Vector2(-position.x - elementSize.x * 0.5f, 0));
            }
            else
            {
                this.noScoresYet.SetActive(true);
            }
        }
    }
}
