/*
 * Fills one tournament leaderboard row from a score entry: rank and name, score, a first-place
 * marker, and a marker for the local player matched by device or user id. AppearInPanel downloads
 * the portrait once, on a lazily created fiber, when the entry has a Facebook id. Two flags keep
 * the spinner in step and prevent duplicate loads. Entries without an id show no portrait or
 * spinner.
 */
using System;
using System.Collections;

using Buildings;

using static Database;

using Fibers;

using VelviNia.Foundation;

using UnityEngine;
using UnityEngine.SocialPlatforms;

public class TournamentLevelScoreItem : MonoBehaviour
{
    public UILabel scoreLabel;

    public UILabel nameLabel;

    public UITextureQuad portraitQuad;

    public GameObject loadingPivot;

    public GameObject numberOneRoot;

    public GameObject meRoot;

    public UILabel rankLabel;

    public UISprite frame;

    private TournamentCloudManager.Score score;

    private bool portraitLoaded;

    private bool isPortraitLoading;

    private Fiber fiber;

    /// <summary>
    /// Candidate styles, searched by name when the row is restyled as the player's own.
    /// </summary>
    [SerializeField]
    private System.Collections.Generic.List<UIFontStyle> nameFontStyles;
    private CloudClient cloudClient;

    private void Awake()
    {
        this.cloudClient = ManagerRepository.Get<CloudClient>();
    }

    private void OnDestroy()
    {
        if (this.fiber != null)
        {
            this.fiber.Terminate();
        }
    }

    public void Initialize(TournamentCloudManager.Score score, int rank)
    {
        this.score = score;
        this.portraitLoaded = false;

        this.UpdateStats(rank);
    }

    private void UpdateStats(int rank)
    {
        if (numberOneRoot != null)
        {
            // Ranks are 1-based, so only rank 1 shows the marker.
            this.numberOneRoot.SetActive((rank < 2));
        }

        this.scoreLabel.text = L.FormatNumber(this.score.score);
        this.nameLabel.text = string.Format("{0}. {1}", rank, this.score.FirstName);
        this.rankLabel.text = string.Empty;

        if (this.meRoot != null)
        {
            // Missing device or user ids become empty strings before ownership is matched.
            var deviceId = cloudClient.HasValidDevice ? cloudClient.CachedDevice.CloudId : string.Empty;
            var userId = cloudClient.HasValidUser ? cloudClient.CachedMe.CloudId : string.Empty;
            var isMe = this.score.IsOwnedByDeviceOrUser(deviceId, userId);

            this.meRoot.SetActive(isMe);

            // An own entry without a first name shows as "You", with the own-row font style and
            // frame sprite instead.
            if (isMe && string.IsNullOrEmpty(score.FirstName))
            {
                nameLabel.text = String.Format("{0}. {1}", rank, L.Get("You"));
                nameLabel.fontStyle = nameFontStyles.Find(f => f.name == "OrangeHeavyStroked");
                frame.SpriteName = "profilepic_frame_me_neutral";
                frame.CorrectAspect(AspectCorrection.Fit);
            }
        }
    }

    public void AppearInPanel()
    {
        if (string.IsNullOrEmpty(this.score.facebookId))
        {
            this.UpdateSpinner();
            return;
        }

        // Repeated calls start the download once; a failed load resets both flags, so the next
        // call retries.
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
    }

    void UpdateSpinner()
    {
        if (!string.IsNullOrEmpty(this.score.facebookId))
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
        yield return ManagerRepository.Get<FacebookClient>().LoadPortrait(this.score.facebookId, (error, texture) =>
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
        
        // Hides the spinner once the load callback has cleared the loading flag.
        this.UpdateSpinner();
    }
}
