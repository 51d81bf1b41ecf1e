/*
 * Pops up one or two lines of message text. The root scales from zero to one along a curve while
 * both labels fade with the fade curve. The optional particle system plays for the length of that
 * animation. parameters[0] is the first line and an optional parameters[1] the second.
 */
using Fibers;
using System.Collections;
using VelviNia.Validation;
using UnityEngine;

public class GameMessageEffect : SpawnedEffect
{
    [SerializeField]
    private Transform centerPivot;

    [SerializeField]
    private Transform text1Pivot;

    [SerializeField]
    private Transform animatedRoot;

    [SerializeField]
    private AnimationCurve curve;

    [SerializeField]
    private AnimationCurve fade;

    [SerializeField]
    private UILabel label;

    [SerializeField, OptionalSerializedField]
    private UILabel label2;
    
    [SerializeField, OptionalSerializedField]
    private ParticleSystem particles;
    
	protected override IEnumerator AnimationLogic(params object[] parameters)
	{
        this.label.text = (string)parameters[0];
	    // Without a second parameter, label2 keeps whatever text it already had.
	    if (this.label2 != null &&  parameters.Length > 1)
		    this.label2.text = (string)parameters[1];

        // An empty second line puts the first label at the centre pivot; otherwise it goes to its
        // own pivot to leave room for the second line.
        if (this.label2 != null && label2.text == string.Empty)
	        label.transform.localPosition = this.centerPivot.localPosition;
	    else
		    label.transform.localPosition = this.text1Pivot.localPosition;

        if (this.particles != null)
        {
            this.particles.Play();
        }

        yield return FiberHelper.RunParallel(
            FiberAnimation.ScaleTransform(this.animatedRoot, Vector3.zero, Vector3.one, this.curve, 0),
            FiberAnimation.Animate(0, this.fade, (progress) => { this.label.Alpha = progress; if (this.label2 != null) this.label2.Alpha = progress; }, false));

        if (this.particles != null)
        {
            this.particles.Stop();
        }
    }
}
