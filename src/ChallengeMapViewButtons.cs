/*
 * Drives the challenge map's buttons and countdown. Update refreshes the timer and handles the
 * escape key until the challenge counts as completed. Leaving by escape or the exit button clears
 * PlayingChallengeLevel before returning to the main map.
 */
using VelviNia.Foundation;
using UI;
using UnityEngine;

public class ChallengeMapViewButtons : UIView
{
    public UILabel eventTimer;
    private bool isChallengeCompleted;

    protected override void ViewLoad(object[] parameters)
    {
        maxAjustedWidth = 1136;
    }

    protected override void ViewWillAppear()
    {
        CheckForChallengeCompleted();
    }

    void Update()
    {
        // Once completed, the label keeps "Completed" and escape is no longer handled here.
        if (isChallengeCompleted)
        {
            return;
        }

        eventTimer.text = ChallengeManagerBase.Instance.GetTimeRemainingForChallengeAsString();

        if (UIViewManager.Instance.IsEscapeKeyDownAndAvailable(gameObject.layer))
        {
            ChallengeManagerBase.Instance.PlayingChallengeLevel = false;
            TransitionAnimation.TransitionToView<MapView>();
        }
    }

    private void ExitButtonClicked(UIEvent e)
    {
        ChallengeManagerBase.Instance.PlayingChallengeLevel = false;
        TransitionAnimation.TransitionToView<MapView>();
    }

    private void LivesClicked(UIEvent e)
    {
        if (ManagerRepository.Get<UserSettingsManager>().Lives > 0)
        {
            UIViewManager.Instance.ShowView<GetMoreLivesView>();
        }
        else
        {
            UIViewManager.Instance.ShowView<NoMoreLivesView>();
        }
    }

    public void CheckForChallengeCompleted()
    {
        // Update resumes only if a later call finds the challenge not completed.
        isChallengeCompleted = ChallengeManagerBase.Instance.IsChallengeCompleted;
        if (isChallengeCompleted)
        {
            eventTimer.text = L.Get("Completed");
        }
    }

    private void RewardsButtonClicked(UIEvent e)
    {
    }
}
