/*
 * Exposes a dialog's title text and close-button settings as properties, each forwarding straight
 * to the UILabel or UIButton. Only the title tolerates a missing component: reads give an empty
 * string and writes are ignored.
 */
using UnityEngine;
using Instantiator;

public class DialogWithBanner : MonoBehaviour
{
    [SerializeField]
    private UILabel title;

    [SerializeField]
    private UIButton button;

    [SerializeProperty]
    public MethodReference CloseReceiver
    {
        get { return button.Receiver; }
        set { button.Receiver = value; }
    }

    [SerializeLocalizableProperty]
    public string Title
    {
        get { return title != null ? title.text : string.Empty; }
        set
        {
            if (title == null)
            {
                return;
            }

            title.text = value;
        }
    }

    [SerializeLocalizableProperty]
    public bool ActivateOnEscape
    {
        get { return button.ClickOnEscapeKey; }
        set { button.ClickOnEscapeKey = value; }
    }

    [SerializeLocalizableProperty]
    public bool ShowCloseButton
    {
        // activeSelf reports the button's own flag, even when a parent object is inactive.
        get { return button.gameObject.activeSelf; }
        set { button.gameObject.SetActive(value); }
    }
}
