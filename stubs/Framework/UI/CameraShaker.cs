// Replacement for the maker's UI toolkit (NinjaUI): shakes the UI camera.
using System.Collections;
using UnityEngine;

namespace NinjaUI
{
    public static class CameraShaker
    {
        public static bool isShaking { get; private set; }

        /// <summary>A new UIViewManager (a new run of the engine) starts with no shake going on.</summary>
        internal static void ResetState()
        {
            isShaking = false;
        }

        /// <summary>
        /// After delay seconds, shakes the UI camera for duration seconds: amplitude units at
        /// frequency shakes a second, fading to nothing; bothAxes shakes y too (else only x). The
        /// camera goes back to where it was.
        /// </summary>
        public static IEnumerator ShakeDecreasing(float duration, float amplitude, float frequency, float delay = 0f, bool bothAxes = true)
        {
            if (delay > 0f)
            {
                yield return FiberHelper.Wait(delay);
            }
            Camera camera = UIViewManager.Instance.GetCamera();
            if (camera == null || duration <= 0f)
            {
                yield break;
            }
            Transform t = camera.transform;
            Vector3 origin = t.localPosition;
            isShaking = true;
            try
            {
                float time = 0f;
                while (time < duration)
                {
                    float fade = 1f - time / duration;
                    float phase = time * frequency * 2f * Mathf.PI;
                    float x = Mathf.Sin(phase) * amplitude * fade;
                    float y = bothAxes ? Mathf.Cos(phase * 1.3f) * amplitude * fade : 0f;
                    if (t != null)
                    {
                        t.localPosition = origin + new Vector3(x, y, 0f);
                    }
                    yield return null;
                    time += Time.deltaTime;
                }
            }
            finally
            {
                if (t != null)
                {
                    t.localPosition = origin;
                }
                isShaking = false;
            }
        }
    }
}
