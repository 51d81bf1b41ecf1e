// Replacement for the maker's UI toolkit: slides its object in from an offset to where it was placed.
using System.Collections;
using UnityEngine;

public class ViewAnimatorSlideIn : MonoBehaviour
{
    public Vector3 offset = new Vector3(0f, -400f, 0f);
    public float duration = 0.3f;
    public AnimationCurve curve;

    bool hasRest;
    Vector3 rest;

    /// <summary>Moves the object from its resting place plus offset back to the resting place (taken the first time).</summary>
    public IEnumerator AnimateIn()
    {
        if (!hasRest)
        {
            hasRest = true;
            rest = transform.localPosition;
        }
        yield return FiberAnimation.MoveLocalTransform(transform, rest + offset, rest, curve, duration);
    }
}
