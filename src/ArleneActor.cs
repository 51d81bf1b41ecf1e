/*
 * Drives one character's animations by clip name: a dragged chain picks a short or long line clip,
 * collected pieces and snack time play their own clips, and IdleUpdate falls back to the looping
 * idle clip whenever nothing else is animating.
 */
using System.Collections;
using UnityEngine;

public class ArleneActor:TheaterActor
{
    protected override bool InIdleAnimation
    {
        get
        {
            var current = CurrentAnimationName;
            // Both the plain idle clip and its blink variant count as idle, so reactions are not
            // blocked during a blink.
            return current == "idle" || current == "idle_blink";
        }
    }

    public override void PlayDraggedChain(int piecesOnChain)
    {
        // A chain of 6 or fewer pieces plays short_line and one of 7 or more plays long_line; the
        // condition lets it play only while an idle clip is showing.
        var animationName = piecesOnChain <= 6 ? "short_line" : "long_line";
        PlayAnimation(animationName, new PlayAnimationParams
        {
            Delay = 0.25f,
            Conditions = n => InIdleAnimation
        });
    }

    public override void PlaySnackTime()
    {
        // Stops the idle loop before the looping snack clip starts, so IdleUpdate no longer runs.
        idleFiber.Terminate();
        PlayAnimation("snacktime", new PlayAnimationParams
        {
            Loop = true
        });
    }

    public override void PlayIdle()
    {
        PlayAnimation("idle", new PlayAnimationParams
        {
            Loop = true
        });
    }

    public override void PlayCollectedPiece()
    {
        PlayAnimation("pieces");
    }


    protected override IEnumerator IdleUpdate()
    {
        while (true)
        {
            if (IsCurrentlyAnimated)
            {
                yield return new WaitForSeconds(0.1f);
                continue;
            }
            // No wait follows, so the loop checks IsCurrentlyAnimated again at once.
            PlayIdle();
        }
    }

}
