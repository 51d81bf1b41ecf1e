/*
 * Keeps a firework looping. A pooled fiber checks every 0.1 seconds whether the main particle
 * system and its children have finished. If so, it picks one of five colours, sets it as the start
 * colour of all four systems and emits one new particle. The fiber is allocated in Start and
 * released in OnDestroy.
 */
using Fibers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireworksEffect : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem particles;

    [SerializeField]
    private ParticleSystem trail;

    [SerializeField]
    private ParticleSystem burst;

    [SerializeField]
    private ParticleSystem burstTrail;

    private List<Color32> randomColors = new List<Color32>()
    {
        Color.red,
        Color.blue,
        Color.green,
        Color.yellow,
        Color.magenta,
    };

    private Fiber logic;

    private void Start()
    {
        this.logic = FiberCtrl.Pool.AllocateFiber(AnimationLogic());
    }

    protected IEnumerator AnimationLogic()
    {
        while (true)
        {
            if (!this.particles.IsAlive(true))
            {
                Color32 color = this.randomColors.GetRandom();
                // Each Color32 byte is scaled to 0..1, so 255 becomes 1.0.
                Color c = new Color(color.r / 255f, color.g / 255f, color.b / 255f, color.a / 255f);
                // The main module is a struct view of the system, so setting startColor through
                // the local copy still changes the system.
                var particlesMain = this.particles.main;
                particlesMain.startColor = c;
                var trailMain = this.trail.main;
                trailMain.startColor = c;
                var burstMain = this.burst.main;
                burstMain.startColor = c;
                var burstTrailMain = this.burstTrail.main;
                burstTrailMain.startColor = c;

                // Default emit parameters keep the system's own settings, so the new start colour
                // is used.
                this.particles.Emit(default(ParticleSystem.EmitParams), 1);
            }

            yield return FiberHelper.Wait(0.1f);
        }
    }

    private void OnDestroy()
    {
        FiberCtrl.Pool.ReleaseFiber(ref this.logic);
    }
}
