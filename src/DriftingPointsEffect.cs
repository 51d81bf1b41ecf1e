/*
 * Shows a text label that drifts from its local origin one unit up while its alpha follows the
 * fade curve. parameters[0] is the text and parameters[1] its UIFontStyle.
 */
using Fibers;
using System.Collections;
using UnityEngine;

public class DriftingPointsEffect : SpawnedEffect
{
    [SerializeField]
    private AnimationCurve movement;

    [SerializeField]
    private AnimationCurve fade;

    [SerializeField]
    private AnimationCurve scale;

    [SerializeField]
    private UILabel label;

    protected override IEnumerator AnimationLogic(params object[] parameters)
    {
        this.label.text = (string)parameters[0];
        this.label.fontStyle = (UIFontStyle)parameters[1];

        yield return FiberHelper.RunParallel(
            FiberAnimation.MoveLocalTransform(this.label.transform, Vector3.zero, Vector3.up, this.movement, 0),
            FiberAnimation.Animate(1.0f, this.fade, (progress) => { this.label.Alpha = progress; }, false));
    }
}
