/*
 * Popup whose only behavior is closing with result 0 when dismissed.
 */
using UnityEngine;
using VelviNia.Foundation;

public class DailyQuestUnlockedView : UIView
{
    void Dismiss(UIEvent e)
    {
        this.Close(0);
    }

}
