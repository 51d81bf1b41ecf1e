using System.Collections;
using Fibers;

/// <summary>
/// The short notice that a mission is done. Parameters: [0] the MissionDefinition. It closes by
/// itself after a few seconds, or on a tap.
/// </summary>
public class AchievementsNotificationView : UIView
{
    public UILabel titleLabel;
    public UILabel descriptionLabel;

    public float showDuration = 3f;

    private readonly Fiber closeFiber = new Fiber();

    public MissionDefinition Mission { get; private set; }

    protected override void ViewLoad(object[] parameters)
    {
        Mission = (MissionDefinition)parameters[0];
        titleLabel.text = L.Get("Achievement completed!");
        descriptionLabel.text = Mission.FormattedTitle;
    }

    protected override void ViewDidAppear()
    {
        closeFiber.Start(CloseAfterDelay());
    }

    protected override void ViewWillDisappear()
    {
        closeFiber.Terminate();
    }

    IEnumerator CloseAfterDelay()
    {
        yield return FiberHelper.Wait(showDuration);
        Close(0);
    }

    void CloseClicked(UIEvent e)
    {
        closeFiber.Terminate();
        Close(0);
    }
}
