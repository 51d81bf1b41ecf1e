/*
 * Loops the "awesome" animation on a Spine skeleton taken from the instantiator each time the view
 * appears, and closes when continue is clicked.
 */
using Spine.Unity;

using UnityEngine;

public class NoAdsSubscribeCelerationView : UIView {

    [SerializeField]
    UIInstantiator shareBeeInstantiator;

    protected override void ViewWillAppear () {
        var skeletonAnimation = shareBeeInstantiator.GetInstance<SkeletonAnimation>();
        skeletonAnimation.loop = true;
        skeletonAnimation.PlayAnimation(0, "awesome");
	}

    void OnContinueClicked(UIEvent e) {
        Close();
    }

    void OnFAQButtonClicked(UIEvent e) {
    }
}
