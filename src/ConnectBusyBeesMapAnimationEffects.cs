/*
 * Listens to animation events from the Spine skeleton on the same game object and matches them by
 * event name.
 */
using UnityEngine;
using Spine;

[RequireComponent(typeof(SkeletonAnimation))]
public class ConnectBusyBeesMapAnimationEffects : MonoBehaviour
{
    private SkeletonAnimation skeletonAnimation;

    // Use this for initialization
    void Start ()
    {
        // Start subscribes once, and OnDestroy removes the same handler so the animation state
        // stops calling a destroyed component.
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        skeletonAnimation.state.Event += HandleAnimationEvent; 
    }

    private void OnDestroy()
    {
        // If Start never ran, nothing was subscribed.
        if (skeletonAnimation != null)
        {
            skeletonAnimation.state.Event -= HandleAnimationEvent;
        }
    }

    private void HandleAnimationEvent(Spine.AnimationState state, int trackIndex, Spine.Event animationEvent)
    {
        if (animationEvent.Data.Name == "'BOOM'")
        {
        }

        if (animationEvent.Data.Name == "Bee buzzing by")
        {
        }
    }
}
