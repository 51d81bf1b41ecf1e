using System.Collections;
using Fibers;
using VelviNia.FacebookExtras;
using VelviNia.Foundation;

/// <summary>
/// The title screen's info on playing with friends: what connecting to Facebook gives, and a
/// button that tries to connect. A failed connection leaves the view open with a message.
/// </summary>
public class PlayWithFriendsView : UIView
{
    public UILabel descriptionLabel;
    public UILabel messageLabel;

    private readonly Fiber connectFiber = new Fiber();

    protected override void ViewLoad(object[] parameters)
    {
        descriptionLabel.text = L.Get("Connect to Facebook to see your friends on the map, compare scores and send each other lives!");
        messageLabel.text = string.Empty;
    }

    protected override void ViewWillDisappear()
    {
        connectFiber.Terminate();
    }

    void ConnectButtonClicked(UIEvent e)
    {
        if (connectFiber.IsTerminated)
        {
            connectFiber.Start(Connect());
        }
    }

    IEnumerator Connect()
    {
        FacebookLoginManager facebookLoginManager = ManagerRepository.Get<FacebookLoginManager>();
        if (!facebookLoginManager.IsLoggedInAndUserRegistered)
        {
            yield return facebookLoginManager.EnsureLoggedInAndUserRegistered();
        }

        if (facebookLoginManager.IsLoggedInAndUserRegistered)
        {
            Close(1);
        }
        else
        {
            messageLabel.text = L.Get("Could not connect to Facebook.");
        }
    }

    void CloseClicked(UIEvent e)
    {
        Close(0);
    }
}
