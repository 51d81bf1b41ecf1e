/*
 * Per-type animation entry: sprite name and size, normal and slow travel and scale curves, and a
 * vertical offset curve.
 */
using UnityEngine;
using System;

[Serializable]
public class CollectedObjectiveAsset
{
    public CollectedObjectiveAnimationType Type;
    public string SpriteName;
    public Vector2 SpriteSize;
    public AnimationCurve TravelCurve;
    public AnimationCurve TravelCurveSlow;
    public AnimationCurve ScaleCurve;
    public AnimationCurve ScaleCurveSlow;
    public AnimationCurve YPositionOffset;
}
