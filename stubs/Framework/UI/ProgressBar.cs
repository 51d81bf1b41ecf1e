// Replacement for the maker's UI toolkit: a progress bar; its UIFilledSprite children are scaled along x to the progress.
using UnityEngine;

public class ProgressBar : UIElement
{
    float progress;

    /// <summary>0..1 (clamped).</summary>
    public float Progress
    {
        get { return progress; }
        set
        {
            progress = Mathf.Clamp01(value);
            foreach (UIFilledSprite fill in GetComponentsInChildren<UIFilledSprite>(true))
            {
                Vector3 s = fill.transform.localScale;
                fill.transform.localScale = new Vector3(progress, s.y, s.z);
            }
        }
    }
}
