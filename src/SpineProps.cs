/*
 * Forwards an animation property, marked SerializeProperty, to the referenced Spine skeleton's
 * animation name.
 */
using Instantiator;
using UnityEngine;

public class SpineProps : MonoBehaviour
{
    public SkeletonAnimation SpineAnimation;

    [SerializeProperty]
    public string animation
    {
        get { return SpineAnimation.AnimationName; }
        set { SpineAnimation.AnimationName = value; }
    }
}
