/*
 * Presents a booster by sliding it up from below the game view to the view's position, holding it
 * there, sliding it back down and then destroying itself. StartSequence only writes
 * animatedPosition, and Update copies that to visualPivot every frame, so the slide shows only
 * while this component updates.
 */
using System.Collections;
using System.Collections.Generic;
using FibersCommand;
using VelviNia.Consent;
using UnityEngine;
using VelviNia.Foundation;

public class BoosterShow : MonoBehaviour
{
    public Transform visualPivot;
    public Transform boosterPivot;
    public IEnumerator StartSequence(GameView gameView, BoosterAnimation booster, float waitTime)
    {
        visualPivot.gameObject.SetActive(false);
        gameObject.SetLayerRecursively(gameView.gameObject.layer);
        // The booster's visual is moved under boosterPivot without keeping its world position, so
        // it travels with this object's pivot.
        booster.visualPivot.SetParent(boosterPivot, false);
        // Starts half an element height plus 500 below the origin; an element height of 1000 gives
        // y -1000.
        visualPivot.position = new Vector3(0, gameView.GetElementSize().y * -0.5f - 500, 0);
        z = gameView.transform.position.z;
        visualPivot.gameObject.SetActive(true);
        Vector3 src = visualPivot.position;
        Vector3 endPos = gameView.transform.position;
        yield return FiberAnimation.Animate(0.5f, Database.Curves.easeInOut, t =>
        {
            animatedPosition = FiberAnimation.LerpNoClamp(src, endPos, t);
        });
        yield return FiberHelper.Wait(waitTime);

        // The visual goes back to the booster, keeping its world position, and the booster is
        // reparented to the game view before this object is destroyed.
        booster.visualPivot.SetParent(booster.transform, true);
        booster.transform.parent = gameView.transform;
        // Update adds the depth offset to the pivot, so the slide starts from the animated position.
        src = animatedPosition;
        endPos = new Vector3(0, gameView.GetElementSize().y * -0.5f - 500, 0);
        yield return FiberAnimation.Animate(0.5f, Database.Curves.easeInOut, t =>
        {
            animatedPosition = FiberAnimation.LerpNoClamp(src, endPos, t);
        });
        yield return EndSequence();
    }

    protected IEnumerator EndSequence()
    {
        Destroy(gameObject);
        yield break;
    }

    void Update()
    {
        visualPivot.position = animatedPosition + new Vector3(0, 0, z - 30);
    }

    private Vector3 animatedPosition;
    private float z;
}
