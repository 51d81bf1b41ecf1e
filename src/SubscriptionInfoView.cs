/*
 * Always shows the Android description and hides the iOS and Amazon ones on load; the close button
 * closes the view.
 */
using UnityEngine;

public class SubscriptionInfoView : UIView
{
    [SerializeField]
    UILabel iOSDescriptionLabel;
    [SerializeField]
    UILabel androidDescriptionLabel;
    [SerializeField]
    UILabel amazonDescriptionLabel;

    protected override void ViewLoad(params object[] parameters)
    {
        androidDescriptionLabel.gameObject.SetActive(true);
        iOSDescriptionLabel.gameObject.SetActive(false);
        amazonDescriptionLabel.gameObject.SetActive(false);
    }

    void OnCloseClicked(UIEvent _) {
        Close();
    }
}
