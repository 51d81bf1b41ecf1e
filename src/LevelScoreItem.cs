/*
 * Fills one leaderboard row from a cloud score: rank and name, score, a first-place marker,
 * markers and a VIP crown for the local player, and a send-life icon for friends. Initialize
 * resolves the user and sets the text. AppearInPanel then starts a one-time portrait download on a
 * lazily created fiber, with two flags keeping the spinner in step and preventing duplicate loads.
 * A portrait click is passed on through FriendPortraitClicked only for another user, and only
 * while the local player is known.
 */
using UnityEngine;
using System.Collections;
using System;
using Buildings;
using Fibers;
using static Database;
using VelviNia.FacebookExtras;
using VelviNia.Analytic;
using VelviNia.Validation;
using VelviNia.Foundation;

public class LevelScoreItem : MonoBehaviour
{
    [SerializeField]
    private UILabel scoreLabel;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UITextureQuad portraitQuad;

    [SerializeField]
    private GameObject loadingPivot;

    [SerializeField]
    [OptionalSerializedField]
        private GameObject numberOneRoot;

    [SerializeField]
    private GameObject meRoot;

    [SerializeField]
    private GameObject meFrame;

    [SerializeField]
    private GameObject lifeIcon;

    [SerializeField]
    private UILabel rankLabel;
    
    [SerializeField]
    private GameObject vipCrown;

    private CloudScore cloudScore;

    private CloudUser cloudUser;

    private bool portraitLoaded;

    private bool isPortraitLoading;

    private Fiber fiber;

    /// <summary>
    /// Raised with this row and its user when another player's portrait is clicked; LevelScoreList
    /// subscribes to it to send a life.
    /// </summary>
    public Action<LevelScoreItem, CloudUser> FriendPortraitClicked;

    private CloudClient cloudClient;

    private void Awake()
    {
        this.portraitLoaded = false;
        this.isPortraitLoading = false;
        this.cloudUser = null;
        cloudClient = ManagerRepository.Get<CloudClient>();

        this.UpdateSpinner();
    }

    private void OnDestroy()
    {
        if (this.fiber != null)
        {
            this.fiber.Terminate();
        }
    }

    public void Initialize(CloudScore cloudScore, int rank)
    {
        this.cloudScore = cloudScore;
        // The user can be null; the name then shows as "Unknown", and no portrait, spinner or life
        // icon is handled.
        this.cloudUser = cloudClient.GetUserForCloudId(cloudScore.UserId);
        this.portraitLoaded = false;

        this.UpdateStats(rank);

        vipCrown.SetActive(false);
        // The local player's crown comes from VipManager; other players use their public settings,
        // and the crown stays hidden when none exist.
        if (cloudClient.CachedMe != null&& cloudClient.CachedMe == cloudUser)
        {
            vipCrown.SetActive(ManagerRepository.Get<VipManager>().UserIsVip());
        }
        else
        {
            PublicUserSettings settings = cloudClient.GetSettingsForCloudUser(cloudUser);
            if (settings != null)
            {
                vipCrown.SetActive(settings.UserIsVip);
            }
        }
    }

    private void UpdateStats(int rank)
    {
        if (this.numberOneRoot != null)
        {
            // Ranks are 1-based, so only rank 1 shows the first-place marker.
            this.numberOneRoot.SetActive(rank < 2);
        }

        if (this.meRoot != null)
        {
            this.meRoot.SetActive(cloudClient.CachedMe != null && cloudClient.CachedMe == cloudUser);
        }

        if (this.meFrame != null)
        {
            this.meFrame.SetActive(cloudClient.CachedMe != null && cloudClient.CachedMe == cloudUser);
        }

        this.scoreLabel.text = L.FormatNumber(this.cloudScore.Score);
        var userName = this.cloudUser != null ? this.cloudUser.GetFirstName(15) : "Unknown";
        // Gives text such as "2. " followed by the first name returned by GetFirstName(15).
        this.nameLabel.text = string.Format("{0}. {1}", rank, userName);
        this.rankLabel.text = string.Empty;

        ToggleLifeIcon();
    }

    public void AppearInPanel()
    {
        if (this.cloudUser == null)
        {
            this.UpdateSpinner();
            return;
        }

        // The two flags make repeated calls start the download once; after a failed load both are
        // false again, so the next call retries.
        if (!this.portraitLoaded && !this.isPortraitLoading)
        {
            this.isPortraitLoading = true;

            if (this.fiber == null)
            {
                this.fiber = new Fiber(FiberBucket.Update);
            }

            this.fiber.Start(this.LoadPortrait());
        }

        this.UpdateSpinner();
        ToggleLifeIcon();
    }

    void UpdateSpinner()
    {
        if (this.cloudUser != null)
        {
            this.loadingPivot.SetActive(this.isPortraitLoading);
        }
        else
        {
            this.loadingPivot.SetActive(false);
        }
    }

    private IEnumerator LoadPortrait()
    {
        // Both branches clear the loading flag, but only success marks the portrait as loaded and
        // shows the texture at full white.
        yield return ManagerRepository.Get<FacebookClient>().LoadPortrait(this.cloudUser.FacebookId, (error, texture) =>
        {
            if (error == null)
            {
                this.isPortraitLoading = false;
                this.portraitLoaded = true;

                this.portraitQuad.Color = Color.white;
                this.portraitQuad.SetTexture(texture);
            }
            else
            {
                this.isPortraitLoading = false;
                this.portraitLoaded = false;
            }
        });
            
        // Runs after the load, hiding the spinner once the loading flag is cleared.
        this.UpdateSpinner();
    }

    void PortraitClicked(UIEvent e)
    {
        // Clicks on the player's own row or on a row with an unknown user are ignored.
        if (this.FriendPortraitClicked != null &&
            this.cloudUser != null &&
            cloudClient.CachedMe != null &&
            cloudClient.CachedMe != this.cloudUser)
        {
            this.FriendPortraitClicked(this, cloudUser);
        }
    }

    public void ToggleLifeIcon()
    {
        if (this.cloudUser == null)
        {
            return;
        }

        // The player's own row never shows the icon; other rows show it once the send-life wait
        // has run out (zero or negative seconds left).
        if (cloudClient.CachedMe != null && cloudClient.CachedMe == cloudUser)
        {
            lifeIcon.SetActive(false);
        }
        else
        {
            lifeIcon.SetActive(
                ManagerRepository.Get<FacebookRequestManager>().TimeToNextSendLifeToUser(this.cloudUser.FacebookId).TotalSeconds <= 0.0);
        }
    }
}
