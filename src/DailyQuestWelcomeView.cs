/*
 * Popup with empty appear hooks that closes with result 0 when its dismiss handler runs.
 */
using UnityEngine;
using VelviNia.Foundation;

public class DailyQuestWelcomeView : UIView
{
    protected override void ViewWillAppear()
    {
    }

    protected override void ViewDidAppear()
    {
    }

    void DismissClicked(UIEvent e)
    {
        this.Close(0);
    }

}
