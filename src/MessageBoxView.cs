using UnityEngine;

/// <summary>
/// A message with one or two buttons. Parameters: title, message, first button text, second button
/// text (null or missing for a single button) and an optional icon sprite name. Closes with
/// Result.Yes for the first button and Result.No for the second, the escape key or a close tap.
/// </summary>
public class MessageBoxView : UIView
{
    public enum Result
    {
        Yes = 0,
        No = 1
    }

    [SerializeField] protected UILabel titleLabel;
    [SerializeField] protected UILabel messageLabel;
    [SerializeField] protected UILabel yesLabel;
    [SerializeField] protected UILabel noLabel;
    [SerializeField] protected GameObject yesButton;
    [SerializeField] protected GameObject noButton;
    [SerializeField] protected UISprite icon;

    protected override void ViewLoad(object[] parameters)
    {
        titleLabel.text = GetText(parameters, 0);
        messageLabel.text = GetText(parameters, 1);
        string yes = GetText(parameters, 2);
        string no = GetText(parameters, 3);
        yesLabel.text = string.IsNullOrEmpty(yes) ? L.Get("Ok") : yes;
        noLabel.text = no;
        noButton.SetActive(!string.IsNullOrEmpty(no));
        string iconName = GetText(parameters, 4);
        icon.gameObject.SetActive(!string.IsNullOrEmpty(iconName));
        if (!string.IsNullOrEmpty(iconName))
        {
            icon.SpriteName = iconName;
        }
    }

    private static string GetText(object[] parameters, int index)
    {
        return (parameters != null && index < parameters.Length && parameters[index] != null) ? parameters[index].ToString() : string.Empty;
    }

    void Update()
    {
        if (!IsClosing && UIViewManager.Instance.IsEscapeKeyDownAndAvailable(gameObject.layer))
        {
            Close(Result.No);
        }
    }

    protected void ButtonYes(UIEvent e)
    {
        if (!IsClosing)
        {
            Close(Result.Yes);
        }
    }

    protected void ButtonNo(UIEvent e)
    {
        if (!IsClosing)
        {
            Close(Result.No);
        }
    }
}
