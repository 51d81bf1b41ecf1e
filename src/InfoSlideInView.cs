/*
 * Fills its label from the first open parameter, slides in from the right, and starts a timer once
 * it has appeared. It closes with 0 when either the timer runs out or the player taps, whichever
 * comes first. The IsClosing checks stop the second of these from closing the view again.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A short banner (the text in parameter 0, e.g. "Level Complete") that slides in, stays a moment
/// and closes by itself; a tap closes it sooner.
/// </summary>
public class InfoSlideInView : UIView
{
    [SerializeField] protected UILabel label;
    [SerializeField] protected Transform slidePivot;
    [SerializeField] protected float showSeconds = 1.5f;

    protected override void ViewLoad(object[] parameters)
    {
        // A missing or null parameter gives an empty label.
        label.text = (parameters != null && parameters.Length > 0 && parameters[0] != null) ? parameters[0].ToString() : string.Empty;
    }

    public override IEnumerator AnimateIn()
    {
        Transform t = slidePivot != null ? slidePivot : transform;
        Vector3 target = t.localPosition;
        // The resting position is read at the start of the animation and used as the target. The
        // banner starts 1200 units to its right and eases into place over 0.3 s.
        yield return FiberAnimation.MoveLocalTransform(t, target + Vector3.right * 1200f, target, Database.Curves.easeInOut, 0.3f);
    }

    public override IEnumerator AnimateOut()
    {
        Transform t = slidePivot != null ? slidePivot : transform;
        Vector3 from = t.localPosition;
        // Leaves toward the left, ending 1200 units from wherever it is at that moment.
        yield return FiberAnimation.MoveLocalTransform(t, from, from + Vector3.left * 1200f, Database.Curves.easeInOut, 0.3f);
    }

    protected override void ViewDidAppear()
    {
        StartCoroutine(CloseAfterDelay());
    }

    private IEnumerator CloseAfterDelay()
    {
        // The delay runs on this component's coroutine, so it only counts down while the
        // GameObject is active.
        yield return new WaitForSeconds(showSeconds);
        if (!IsClosing)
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
