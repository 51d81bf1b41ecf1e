/*
 * Start view for the challenge that shows the timer and a localized description. Begin switches to
 * the challenge map, and Dismiss closes the view with result 0.
 */
using UnityEngine;

public class MasteryChallengeStartView : UIView {
    [SerializeField] UILabel timerLabel;
    [SerializeField] UILabel descriptionLabel;
    [SerializeField] UIInstantiator buttonInstantiator;

    protected override void ViewLoad(object[] parameters) {

        var isLevelStart = false;

        // The second parameter flags a level start, and true relabels the instantiated button
        // "Continue". Null parameters or fewer than two leave the flag false.
        if (parameters != null && parameters.Length > 1) {
            isLevelStart = (bool) parameters[1];
        }

        if (isLevelStart) {
            var buttonLabel = buttonInstantiator.GetInstance<UIElement>().GetComponentInChildren<UILabel>();
            buttonLabel.text = L.Get("Continue");
        }

        descriptionLabel.text = L.Get("Beat the levels to complete the Busy Bee Challenge!");
    }

    protected override void ViewDidAppear() {
        Database.Sounds.resultScreenAfterStars.Play();
    }

    /// <summary>
    /// Refreshes the countdown every frame while the view is active.
    /// </summary>
    void Update()
    {
        timerLabel.text = MasteryChallengeManager.Instance.GetTimeRemainingAsString();
    }

    void BeginClicked(UIEvent e) {
        UIViewManager.Instance.FadeAndSwitchView<MasteryChallengeBusyBeeMapView>();
    }

    void Dismiss(UIEvent e) {
        Close(0);
    }
}
