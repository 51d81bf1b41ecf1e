using System;
using System.Collections;
using Fibers;
using UnityEngine;

/// <summary>
/// A character on the stage above the board. It plays named Spine animations, goes back to idle
/// whenever nothing else plays, and reacts to the board through the Play methods, which a
/// character overrides for its own animations.
/// </summary>
public class TheaterActor : MonoBehaviour
{
    public class PlayAnimationParams
    {
        public float Delay;
        public bool Loop;
        /// <summary>
        /// Checked with the animation name when the animation is due; false skips it.
        /// </summary>
        public Func<string, bool> Conditions;
    }

    [SerializeField]
    protected SkeletonAnimation spine;

    protected Fiber idleFiber = new Fiber();
    private readonly Fiber delayedFiber = new Fiber();

    private string currentAnimation = string.Empty;
    private bool currentLoops;
    private float busyUntil;

    protected string CurrentAnimationName
    {
        get { return currentAnimation; }
    }

    /// <summary>
    /// True while an animation plays: a looping one always, a single one until its end.
    /// </summary>
    protected bool IsCurrentlyAnimated
    {
        get { return currentLoops || Time.time < busyUntil; }
    }

    protected virtual bool InIdleAnimation
    {
        get { return currentAnimation == "idle"; }
    }

    protected virtual void OnEnable()
    {
        idleFiber.Start(IdleUpdate());
    }

    protected virtual void OnDisable()
    {
        idleFiber.Terminate();
        delayedFiber.Terminate();
    }

    protected void PlayAnimation(string animationName, PlayAnimationParams parameters = null)
    {
        if (parameters == null)
        {
            parameters = new PlayAnimationParams();
        }
        if (parameters.Delay > 0f)
        {
            delayedFiber.Start(PlayDelayed(animationName, parameters));
            return;
        }
        if (parameters.Conditions != null && !parameters.Conditions(animationName))
        {
            return;
        }
        currentAnimation = animationName;
        currentLoops = parameters.Loop;
        float duration = 1f;
        if (spine != null && spine.HasAnimation(animationName))
        {
            var entry = spine.PlayAnimation(0, animationName, parameters.Loop);
            if (entry != null && entry.Animation != null)
            {
                duration = entry.Animation.Duration;
            }
        }
        busyUntil = Time.time + duration;
    }

    private IEnumerator PlayDelayed(string animationName, PlayAnimationParams parameters)
    {
        yield return FiberHelper.Wait(parameters.Delay);
        PlayAnimation(animationName, new PlayAnimationParams { Loop = parameters.Loop, Conditions = parameters.Conditions });
    }

    /// <summary>
    /// Puts the actor back to idle whenever its last animation has ended.
    /// </summary>
    protected virtual IEnumerator IdleUpdate()
    {
        while (true)
        {
            if (!IsCurrentlyAnimated)
            {
                PlayIdle();
            }
            yield return FiberHelper.Wait(0.1f);
        }
    }

    public virtual void PlayIdle()
    {
        PlayAnimation("idle", new PlayAnimationParams { Loop = true });
    }

    public virtual void PlayDraggedChain(int piecesOnChain)
    {
        PlayAnimation(piecesOnChain <= 6 ? "short_line" : "long_line", new PlayAnimationParams { Conditions = n => InIdleAnimation });
    }

    public virtual void PlayCollectedPiece()
    {
        PlayAnimation("pieces");
    }

    public virtual void PlaySnackTime()
    {
        PlayAnimation("snacktime", new PlayAnimationParams { Loop = true });
    }

    public virtual void PlayWin()
    {
        PlayAnimation("win", new PlayAnimationParams { Loop = true });
    }

    public virtual void PlayReactBasket()
    {
        PlayAnimation("react_basket");
    }
}
