using UnityEngine;

/// <summary>
/// Tells the player the first time that a present was collected (the text in parameter 0); stays
/// until tapped.
/// </summary>
public class GotPresentsView : UIView
{
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel messageLabel;

    protected override void ViewLoad(object[] parameters)
    {
        titleLabel.text = (parameters != null && parameters.Length > 0 && parameters[0] != null) ? parameters[0].ToString() : string.Empty;
        messageLabel.text = L.Get("Collect presents to get bonus boosters!");
    }

    void Update()
    {
        if (!IsClosing && UIViewManager.Instance.IsEscapeKeyDownAndAvailable(gameObject.layer))
        {
            Close(0);
        }
    }

    protected void ContinueClicked(UIEvent e)
    {
        if (!IsClosing)
        {
            Close(0);
        }
    }
}
