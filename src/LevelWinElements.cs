/*
 * Animates the level-win clouds: on enable, three cloud layers drop from above the screen to their
 * resting places on a manual fiber stepped in OnEnable and every Update. AnimateOut sends them
 * back up and is run by the caller, not by that fiber.
 */
using System.Collections;
using System.Collections.Generic;
using Fibers;
using VelviNia.Consent;
using UnityEngine;

public class LevelWinElements : MonoBehaviour
{
    [SerializeField] private Transform cloudParticles1;
    [SerializeField] private Transform cloudParticles2;
    [SerializeField] private Transform cloudParticles3;

    private Fiber animFiber = new Fiber(FiberBucket.Manual);
    /// <summary>Each cloud's resting position, taken the first time it animates in.</summary>
    private readonly Dictionary<Transform, Vector3> restingPositions = new Dictionary<Transform, Vector3>();
    
    private void OnEnable()
    {
        cloudParticles1.gameObject.SetActive(false);
        cloudParticles2.gameObject.SetActive(false);
        cloudParticles3.gameObject.SetActive(false);
        animFiber.Start(AnimateIn());
        animFiber.Step();
    }

    private void Update()
    {
        animFiber.Step();
    }

    private IEnumerator AnimateIn()
    {
        // Each cloud starts higher (200, 400, 600 above the screen height) and 0.05 s later, so
        // with 0.5 s each they land at 0.5, 0.55 and 0.6 s.
        yield return FiberHelper.RunParallel(
            AnimateCloudParticlesIn(cloudParticles1, 0, 0.5f, 200),
            AnimateCloudParticlesIn(cloudParticles2, 0.05f, 0.5f, 400),
            AnimateCloudParticlesIn(cloudParticles3, 0.1f, 0.5f, 600)
        );
    }

    public IEnumerator AnimateOut()
    {
        yield return FiberHelper.RunParallel(
            AnimateCloudParticlesOut(cloudParticles1, 0, 0.5f),
            AnimateCloudParticlesOut(cloudParticles2, 0.05f, 0.5f),
            AnimateCloudParticlesOut(cloudParticles3, 0.1f, 0.5f)
        );
    }

    private IEnumerator AnimateCloudParticlesIn(Transform clouds, float delay, float time, float heightOffset)
    {
        Vector3 originalPos;
        // The cache matters because AnimateOut leaves the clouds off screen; the next AnimateIn
        // still brings them back to their original spots.
        if (!restingPositions.TryGetValue(clouds, out originalPos))
        {
            restingPositions[clouds] = originalPos = clouds.localPosition;
        }
        Vector3 newPos = originalPos + Vector3.up * (Screen.height + heightOffset);
        clouds.localPosition = newPos;
        yield return FiberHelper.Wait(delay);
        clouds.gameObject.SetActive(true);
        yield return FiberAnimation.MoveLocalTransform(clouds, newPos, originalPos, Database.Curves.easeInOutSoft, time);
    }
    
    private IEnumerator AnimateCloudParticlesOut(Transform clouds, float delay, float time)
    {
        yield return FiberHelper.Wait(delay);
        // Moves each cloud up by Screen.height + 800 from wherever it is now; the clouds stay
        // active afterwards.
        yield return FiberAnimation.MoveLocalTransform(clouds, clouds.localPosition, clouds.localPosition + Vector3.up * (Screen.height + 800), Database.Curves.easeInOutSoft, time);
    }
}
