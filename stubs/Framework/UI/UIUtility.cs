// Replacement for the maker's UI toolkit: size arithmetic.
using UnityEngine;

public static class UIUtility
{
    /// <summary>Corrects size to the aspect (width / height), keeping it centred on the same box.</summary>
    public static Vector2 CorrectSizeToAspect(Vector2 size, float aspect, AspectCorrection correction)
    {
        if (aspect <= 0f || size.y <= 0f || float.IsNaN(aspect) || float.IsInfinity(aspect))
        {
            return size;
        }
        float boxAspect = size.x / size.y;
        bool widthLimits = correction == AspectCorrection.Fit ? boxAspect < aspect : boxAspect > aspect;
        return widthLimits ? new Vector2(size.x, size.x / aspect) : new Vector2(size.y * aspect, size.y);
    }
}
