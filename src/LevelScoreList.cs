/*
 * Shows the friends leaderboard for a level in a list panel, with loading, error, empty and log-in
 * states. Initialize starts UpdateScores on a manually stepped fiber that Update advances.
 * UpdateScores draws cached scores at once, refreshes them from LeaderboardManager, and rebuilds
 * the rows. Row building moves the player's entry ahead of equal scores, inserts invite buttons,
 * wires each row's portrait click to a life send, and scrolls to the player or the first row.
 * Log-in, invite and send-life flows run on their own fibers, which StopFibers terminates.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Buildings;
using VelviNia.FacebookExtras;
using VelviNia.CommandHandlers;
using VelviNia.Foundation;
using Fibers;

public class LevelScoreList : LevelScoreListBase
{
    public GameObject elementPrefab;
    public GameObject inviteOthersPrefab;

    public GameObject loadingPivot;
    public GameObject connectingErrorPivot;
    public GameObject playWithFriendsPivot;

    public GameObject noScoresYet;

    public UILabel connectionErrorLabel;

    private int levelID;
    /// <summary>
    /// Manual-bucket fiber, recreated in OnEnable and stepped only in Update, so Initialize must
    /// come after OnEnable.
    /// </summary>
    private Fiber fiber;
    private Fiber loginFiber;
    private Fiber inviteOthersFiber;
    /// <summary>
    /// Guards against overlapping invite flows; it is cleared when that flow exits.
    /// </summary>
    private bool processingInviteRequest = false;

    private Fiber sendLifeFiber = new Fiber();
    private void Start()
    {
        this.connectingErrorPivot.SetActive(false);
        this.noScoresYet.SetActive(false);
        // Without a valid user, the log-in prompt shows instead of the loading spinner.
        this.loadingPivot.SetActive(this.cloudClient.HasValidUser);
        this.playWithFriendsPivot.SetActive(!this.cloudClient.HasValidUser);
    }

    void OnEnable()
    {
        this.fiber = new Fiber(FiberBucket.Manual);
    }

    public override void StopFibers()
    {
        if (this.fiber != null)
        {
            this.fiber.Terminate();
        }

        if (this.loginFiber != null)
        {
            this.loginFiber.Terminate();
        }

        if (this.inviteOthersFiber != null)
        {
            this.inviteOthersFiber.Terminate();
        }

        if (sendLifeFiber != null)
            sendLifeFiber.Terminate();

        this.playWithFriendsPivot.SetActive(false);
    }

    void Update()
    {
        if (this.fiber != null)
        {
            this.fiber.Step();
        }
    }

    public override void Initialize(int levelID)
    {
        this.levelID = levelID;
        if (this.cloudClient.HasValidUser)
        {
            this.fiber.Start(this.UpdateScores());
        }
    }

    void FacebookPlayWithFriendsClicked(UIEvent e)
    {
        this.loginFiber = new Fiber(this.DoFacebookLogin());
    }

    void ButtonAskOther(UIEvent e)
    {
        this.inviteOthersFiber = new Fiber(HandleLevelScoreListInviteFriendsClickedCr());
    }

    private IEnumerator DoFacebookLogin()
    {
        var facebookLoginManager = ManagerRepository.Get<FacebookLoginManager>();

        // After log-in, the prompt is hidden if a user is now valid, and scores load only when
        // registration succeeded.
        yield return facebookLoginManager.EnsureLoggedInAndUserRegistered();
        this.playWithFriendsPivot.SetActive(!this.cloudClient.HasValidUser);

        if (facebookLoginManager.IsLoggedInAndUserRegistered)
        {
            yield return UpdateScores();
        }
    }
    private IEnumerator UpdateScores()
    {
        var leaderboardManager = ManagerRepository.Get<LeaderboardManager>();

        // Cached scores are drawn immediately so the list is not blank during the refresh; with
        // none cached, the loading state shows instead.
        var scores = leaderboardManager.GetCachedCloudScores(levelID);
        if (scores != null && scores.Count > 0)
        {
            this.UpdateScores(scores);
            this.loadingPivot.SetActive(false);
        }
        else
        {
            this.loadingPivot.SetActive(true);
            this.connectingErrorPivot.SetActive(false);
            this.noScoresYet.SetActive(false);
        }

        yield return leaderboardManager.UpdateCachedCloudScoresCr(levelID);

        // A null result after the refresh is drawn as the connection error by UpdateScores.
        scores = leaderboardManager.GetCachedCloudScores(levelID);
        this.loadingPivot.SetActive(false);
        this.UpdateScores(scores);
    }

    private void UpdateScores(List<CloudScore> scores)
    {
        // Null means the fetch failed, while an empty list means no one has a score yet.
        if (scores == null)
        {
            this.connectingErrorPivot.SetActive(true);
            this.noScoresYet.SetActive(false);
            this.connectionErrorLabel.text = L._("Something went wrong!");
            return;
        }

        var panel = this.GetComponent<UIListPanel>();
        // Clears rows from any earlier draw so a refresh does not duplicate them.
        panel.DestroyAllContent();

        if (scores.Count == 0)
        {
            this.noScoresYet.SetActive(true);
            return;
        }

        CloudScore myScore = null;
        if (this.cloudClient.CachedMe != null)
        {
            // Use correct rank for the player's score if multiple are tied
            myScore = scores.Find(s => s.UserId == this.cloudClient.CachedMe.CloudId);
            if (myScore != null)
            {
                // scorePeople always includes the player's own entry, so this branch runs whenever
                // myScore was found.
                var scorePeople = scores.FindAll(s => s.Score == myScore.Score);
                if (scorePeople.Count > 0)
                {
                    // Get the index where the player appears
                    var rank = scores.IndexOf(myScore);

                    // Get the highest rank for this score and swap the players score with the first one.
                    var topRank = rank;
                    foreach (var otherPerson in scorePeople)
                    {
                        if (otherPerson == myScore)
                        {
                            continue;
                        }

                        var otherRank = scores.IndexOf(otherPerson);
                        if (otherRank < topRank)
                        {
                            topRank = otherRank;
                        }
                    }

                    // Swaps in place within the given list so the player takes the earliest slot
                    // among equal scores: with 500, 400, me 400, 300, the player moves from index
                    // 2 to 1 and shows as rank 2.
                    if (rank != topRank)
                    {
                        var topScore = scores[topRank];
                        scores[topRank] = scores[rank];
                        scores[rank] = topScore;
                    }
                }
            }
        }

        this.connectingErrorPivot.SetActive(false);
        this.noScoresYet.SetActive(false);

        var position = new Vector2(0, 0);
        var elementSize = new Vector2(0, 0);

        int friendCount = 0;
        panel.BeginAdding();
        for (int i = 0; i < scores.Count; i++)
        {  
            friendCount += 1;
            var go = GameObject.Instantiate(this.elementPrefab);
            go.SetActive(true);
            panel.AddToContent(go.GetComponent<UIElement>());

            var item = go.GetComponent<LevelScoreItem>();
            item.Initialize(scores[i], i + 1);

            // The first row sets the scroll target, and the player's row overrides it when
            // present.
            if ((this.cloudClient.CachedMe != null && this.cloudClient.CachedMe.CloudId == scores[i].UserId) || i == 0)
            {
                // The x offset is row width times index; for example, a width of 100 at index 2
                // gives 200.
                position = new Vector2(item.GetElementSize().x * i, go.transform.localPosition.y);
                elementSize = item.GetElementSize();
            }

            // friendCount is never reset, so an invite button follows the fifth row and the last
            // row: 8 scores get two buttons, while 5 or fewer get one.
            if (friendCount == 5 || i == scores.Count -1)
            {
                // Add invite to fb button
                var inviteGo = GameObject.Instantiate(this.inviteOthersPrefab);
                inviteGo.GetComponent<UIButton>().receiver = this.gameObject;
                inviteGo.GetComponent<UIButton>().methodName = "ButtonAskOther";
                panel.AddToContent(inviteGo.GetComponent<UIElement>());
            }

            var levelScoreItem = go.GetComponent<LevelScoreItem>();
            // Subscribed on every row, so any friend's portrait click reaches
            // FriendPortraitClicked here.
            levelScoreItem.FriendPortraitClicked += this.FriendPortraitClicked;

            levelScoreItem.AppearInPanel();
        }
        panel.EndAdding();

        Vector2 startPosition = new Vector2();
        // Aims at the end of the content: with content 800 wide and a panel 300 wide, x is -(800 -
        // 300) - 150 = -650.
        startPosition.x = -Mathf.Max(0, panel.TotalContentSize.x - (panel.Size.x)) - (panel.Size.x * 0.5f);
        startPosition.y = -panel.TotalContentSize.y * 0.5f;
        panel.SetScroll(startPosition);

        // Replaces that with the chosen row centred at y 0: a 100-wide row at index 2 gives -200 -
        // 50 = -250.
        panel.SetScroll(new Vector2(-position.x - elementSize.x * 0.5f, 0));
    }

    private IEnumerator HandleLevelScoreListInviteFriendsClickedCr()
    {
        if (processingInviteRequest)
        {
            yield break;
        }

        // Registered before the flag is set so the exit callback clears it however the coroutine
        // ends.
        yield return new Fiber.OnExit(() =>
        {
            processingInviteRequest = false;
        });

        processingInviteRequest = true;

        var facebookLoginManager = ManagerRepository.Get<FacebookLoginManager>();
        yield return facebookLoginManager.EnsureLoggedInAndUserRegistered();

        if (facebookLoginManager.IsLoggedInAndUserRegistered)
        {
            ManagerRepository.Get<FacebookClient>().ShowFacebookViewForInvitingFriends(null);
        }
    }

    private void FriendPortraitClicked(LevelScoreItem item, CloudUser user)
    {
        // A send starts only when the wait for sending to this user has run out.
        if (ManagerRepository.Get<FacebookRequestManager>().TimeToNextSendLifeToUser(user.FacebookId).TotalSeconds <= 0.0)
        {
            sendLifeFiber.Start(FriendPortraitClickedCr(item, user));
        }
    }

    private IEnumerator FriendPortraitClickedCr(LevelScoreItem item, CloudUser user)
    {
        bool isDone = false;
        object error = null;

        // SendLives runs on the shared pool with a completion callback, and this coroutine polls
        // the flag each frame until the callback fires.
        FiberCtrl.Pool.Run(ManagerRepository.Get<FacebookRequestManager>().SendLives(new List<string> { user.FacebookId }, err =>
        {
            isDone = true;
            error = err;
        }), false);

        while (!isDone)
        {
            yield return null;
        }

        // On error nothing changes; on success the row's life icon is refreshed if the row still
        // exists.
        if (error != null)
        {
        }
        else if (item != null)
        {
            item.ToggleLifeIcon();
        }
    }
}
