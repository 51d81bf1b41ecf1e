/*
 * Animates the level-fail backdrop each time it is enabled: the background fades in while three
 * cloud layers rise from below the screen to their resting places. A manual fiber drives it,
 * stepped once in OnEnable and then in every Update.
 */
using System.Collections;
using System.Collections.Generic;
using Fibers;
using VelviNia.Consent;
using UnityEngine;

public class LevelFailElements : MonoBehaviour
{
    [SerializeField] private UITextureQuad background;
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
        // Stepped once here so the animation does not wait for the next Update.
        animFiber.Step();
    }

    private void Update()
    {
        animFiber.Step();
    }

    private IEnumerator AnimateIn()
    {
        // Delays and durations pair up so the clouds land together: 0 + 1, 0.1 + 0.9 and 0.2 + 0.8
        // all end at 1 second.
        yield return FiberHelper.RunParallel(
            AnimateBackground(),
            AnimateCloudParticles(cloudParticles1, 0, 1),
            AnimateCloudParticles(cloudParticles2, 0.1f, 0.9f),
            AnimateCloudParticles(cloudParticles3, 0.2f, 0.8f)
        );
    }

    private IEnumerator AnimateBackground()
    {
        background.Alpha = 0;
        yield return FiberAnimation.Animate(0.3f, f =>
        {
            background.Alpha = f;
        });
    }

    private IEnumerator AnimateCloudParticles(Transform clouds, float delay, float time)
    {
        Vector3 originalPos;
        // The resting position is cached on first use, so enabling again mid-animation still
        // returns the clouds to their true spot and not an offset one.
        if (!restingPositions.TryGetValue(clouds, out originalPos))
        {
            restingPositions[clouds] = originalPos = clouds.localPosition;
        }
        // Clouds start Screen.height + 600 below rest, 1680 units on a 1080-pixel screen.
        Vector3 newPos = originalPos + Vector3.down * (Screen.height + 600);
        clouds.localPosition = newPos;
        yield return FiberHelper.Wait(delay);
        clouds.gameObject.SetActive(true);
        yield return FiberAnimation.MoveLocalTransform(clouds, newPos, originalPos, Database.Curves.easeInOut, time);
    }
}
