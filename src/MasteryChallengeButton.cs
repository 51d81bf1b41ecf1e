/*
 * Button that refreshes the challenge timer every frame and, when clicked, opens the Busy Bee map
 * for the two power-piece goal types only.
 */
using UnityEngine;

public class MasteryChallengeButton : UIButton {
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel timerLabel;

    /// <summary>
    /// Routes this button's click to OnClicked on its own GameObject.
    /// </summary>
    void Awake() {
        receiver = gameObject;
        methodName = "OnClicked";
    }
	
	void Update () {
        timerLabel.text = MasteryChallengeManager.Instance.GetTimeRemainingAsString();
	}

    void OnClicked(UIEvent e) {
        // Goal types other than these two do nothing on click.
        switch (MasteryChallengeManager.Instance.CurrentGoalType) {
            case GoalType.ConnectPowerPieces:
            case GoalType.HitPowerPieceByOtherPowerPiece:{
                UIViewManager.Instance.FadeAndSwitchView<MasteryChallengeBusyBeeMapView>();
                break;
            }
            default: {
                break;
            }
        }
    }
}
