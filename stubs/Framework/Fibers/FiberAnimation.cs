// Replacement for the maker's Fibers library: coroutines that animate a value or a transform over an AnimationCurve.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each animation runs over duration seconds of frame time: t goes from 0 to 1 and the callback
/// gets curve.Evaluate(t scaled to the curve's length), or t itself without a curve. The last call
/// is always at t = 1. A duration of 0 (or less) takes the curve's own length (its last key's
/// time); with no curve either, the end value is applied at once.
/// </summary>
public static class FiberAnimation
{
    public static IEnumerator Animate(float duration, Action<float> callback, bool callAtStart = true)
    {
        return Animate(duration, null, callback, callAtStart);
    }

    /// <summary>
    /// callAtStart: the callback also runs for t = 0 in the step the animation starts in; without
    /// it the first call comes one frame later.
    /// </summary>
    public static IEnumerator Animate(float duration, AnimationCurve curve, Action<float> callback, bool callAtStart = true)
    {
        float curveEnd = CurveLength(curve);
        if (duration <= 0f)
        {
            duration = curve != null ? curveEnd : 0f;
        }
        if (duration <= 0f)
        {
            callback(Evaluate(curve, curveEnd, 1f));
            yield break;
        }
        if (callAtStart)
        {
            callback(Evaluate(curve, curveEnd, 0f));
        }
        float time = 0f;
        while (true)
        {
            yield return null;
            time += Time.deltaTime;
            float t = Mathf.Clamp01(time / duration);
            callback(Evaluate(curve, curveEnd, t));
            if (t >= 1f)
            {
                yield break;
            }
        }
    }

    public static IEnumerator ScaleTransform(this Transform transform, Vector3 from, Vector3 to, AnimationCurve curve = null, float duration = 0f)
    {
        return Animate(duration, curve, t =>
        {
            if (transform != null)
            {
                transform.localScale = LerpNoClamp(from, to, t);
            }
        });
    }

    public static IEnumerator MoveTransform(this Transform transform, Vector3 from, Vector3 to, AnimationCurve curve = null, float duration = 0f)
    {
        return Animate(duration, curve, t =>
        {
            if (transform != null)
            {
                transform.position = LerpNoClamp(from, to, t);
            }
        });
    }

    public static IEnumerator MoveLocalTransform(this Transform transform, Vector3 from, Vector3 to, AnimationCurve curve = null, float duration = 0f)
    {
        return Animate(duration, curve, t =>
        {
            if (transform != null)
            {
                transform.localPosition = LerpNoClamp(from, to, t);
            }
        });
    }

    /// <summary>Rotates the local rotation from one set of Euler angles to another (degrees, not clamped to 360).</summary>
    public static IEnumerator RotateTransform(this Transform transform, Vector3 fromEuler, Vector3 toEuler, AnimationCurve curve = null, float duration = 0f)
    {
        return Animate(duration, curve, t =>
        {
            if (transform != null)
            {
                transform.localRotation = Quaternion.Euler(LerpNoClamp(fromEuler, toEuler, t));
            }
        });
    }

    public static IEnumerator RotateTransform(this Transform transform, Quaternion from, Quaternion to, AnimationCurve curve = null, float duration = 0f)
    {
        return Animate(duration, curve, t =>
        {
            if (transform != null)
            {
                transform.localRotation = Quaternion.SlerpUnclamped(from, to, t);
            }
        });
    }

    /// <summary>Linear interpolation that does not clamp t, so curve values outside 0..1 overshoot.</summary>
    public static Vector3 LerpNoClamp(Vector3 from, Vector3 to, float t)
    {
        return new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t);
    }

    static float CurveLength(AnimationCurve curve)
    {
        if (curve == null)
        {
            return 1f;
        }
        Keyframe[] keys = curve.keys;
        if (keys == null || keys.Length == 0 || keys[keys.Length - 1].time <= 0f)
        {
            return 1f;
        }
        return keys[keys.Length - 1].time;
    }

    static float Evaluate(AnimationCurve curve, float curveEnd, float t)
    {
        return curve == null ? t : curve.Evaluate(t * curveEnd);
    }
}
