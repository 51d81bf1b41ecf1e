/*
 * Overlay on the challenge map that refreshes the timer every frame. Exit returns to the main map.
 * The life bar opens the get-more-lives view while lives remain and the no-more-lives view at
 * zero.
 */
using Synetro;
using VelviNia.Foundation;
using UnityEngine;

public class MasteryChallengeMapButtonView : UIView
{
	[SerializeField] UILabel timerLabel;

	void Update () {
		timerLabel.text = MasteryChallengeManager.Instance.GetTimeRemainingAsString();
	}

	void ExitButtonClicked(UIEvent e) {
		UIViewManager.Instance.FadeAndSwitchView<MapView>();
	}

	void LifeBarClicked(UIEvent e) {
		if (ManagerRepository.Get<UserSettingsManager>().Lives > 0) {
			UIViewManager.Instance.ShowView<GetMoreLivesView>();
		} else {
			UIViewManager.Instance.ShowView<NoMoreLivesView>();
		}
	}
}
