// Replacement for the maker's UI toolkit: a button that calls a method by name on its receiver.
using Instantiator;
using UnityEngine;

/// <summary>
/// Click calls the method methodName on the receiver GameObject (SendMessage: any component,
/// any visibility) with a UIEvent whose sender is the button's GameObject. Without a receiver the
/// button's own GameObject receives. With ClickOnEscapeKey the escape key clicks the button while
/// its view is the top view.
/// </summary>
public class UIButton : UIElement
{
    GameObject receiverObject;
    [SerializeField]
    string method = "";

    public GameObject receiver
    {
        get { return receiverObject; }
        set { receiverObject = value; }
    }

    public string methodName
    {
        get { return method; }
        set { method = value ?? ""; }
    }

    public object payload { get; set; }

    public bool ClickOnEscapeKey { get; set; }

    public MethodReference Receiver
    {
        get { return new MethodReference(receiver, methodName); }
        set
        {
            receiver = value != null ? value.Target : null;
            methodName = value != null ? value.MethodName : "";
        }
    }

    /// <summary>Clicks the button (ignored while UICamera input is disabled). Returns whether a method was called.</summary>
    public bool Click()
    {
        if (UICamera.InputDisabled || string.IsNullOrEmpty(methodName))
        {
            return false;
        }
        GameObject target = receiver != null ? receiver : gameObject;
        target.SendMessage(methodName, new UIEvent(gameObject, payload), SendMessageOptions.RequireReceiver);
        return true;
    }

    void Update()
    {
        if (ClickOnEscapeKey && UIViewManager.Instance.IsEscapeKeyDownAndAvailable(gameObject.layer))
        {
            Click();
        }
    }
}
