/*
 * Base behaviour for booster cutscenes run as fiber coroutines. Subclasses call StartSequence to
 * lock input, dim the board and show a message. They use MoveAndScaleBooster to tween the booster
 * visual, and finish with EndSequence, which turns input back on and destroys the object. Movement
 * goes through the shared animatedPosition field: tweens write it, and Update copies it into
 * visualPivot every frame.
 */
using Fibers;
using Spine.Unity;
using System.Collections;
using VelviNia.Foundation;
using VelviNia.Validation;
using UnityEngine;

public class BoosterAnimation : MonoBehaviour {

    public Transform visualPivot;
    public SkeletonAnimation spineObject;

    /// <summary>
    /// Update applies this to visualPivot every frame, so a direct write to visualPivot.position
    /// lasts only until the next frame.
    /// </summary>
    protected Vector3 animatedPosition;
    /// <summary>
    /// Depth of the game view, captured in StartSequence; it stays 0 until StartSequence has run.
    /// </summary>
    private float z;
    protected float visualSize = 300f;

    protected IEnumerator StartSequence(GameView gameView, string message1,
        string message2, float x = 0.0f, float waitTime = 0.5f, bool moveToCenter = true) {

        // Input stays disabled after this method returns; EndSequence turns it back on.
        UICamera.DisableInput();

        if (moveToCenter) visualPivot.gameObject.SetActive(false);
        gameView.blackness.gameObject.SetActive(true);
        gameView.blackness.MarkAsChanged();
        gameView.blackness.UpdateGeometry();

        z = gameView.transform.position.z;

        yield return FiberAnimation.Animate(0.2f,
            t => gameView.blackness.Alpha = (t * 0.6f));

        Database.Sounds.boosterActivated.Play();

        if (moveToCenter) {            
            visualPivot.gameObject.SetActive(true);
            // Starts below the view. With an element height of 1000 the pivot begins at y = -500 -
            // 300 = -800.
            visualPivot.position = new Vector3(0,
                gameView.GetElementSize().y * -0.5f - visualSize, 0.0f);

            visualPivot.localScale = Vector3.one * 0.1f;

            yield return MoveAndScaleBooster(gameView.transform.position + 
                new Vector3(x, 0, 0), 1f, Database.Curves.easeInOut, 0.5f);
        }

        // Spawn booster message.
        SingletonAsset<EffectManager>.Instance.SpawnGameMessage(gameView.transform.position 
            + new Vector3(0.0f, 300f, -40), gameObject.layer, message1, message2);

        yield return FiberHelper.Wait(waitTime);

        yield return FiberAnimation.Animate(0.2f,
            t => gameView.blackness.Alpha = ((1.0f - t) * 0.6f));
        gameView.blackness.gameObject.SetActive(false);
    }

    protected IEnumerator MoveAndScaleBooster(Vector3 endPos, float endScale, AnimationCurve curve, float duration) {
        Vector3 src = visualPivot.position;
        float scale = visualPivot.localScale.x;

        yield return FiberAnimation.Animate(duration,
            curve, t => {
                animatedPosition = FiberAnimation.LerpNoClamp(src, endPos, t);
                // Mathf.Lerp clamps t to 0..1, so the scale never follows a curve value outside
                // that range.
                visualPivot.localScale = Vector3.one * Mathf.Lerp(scale, endScale, t);
            }, false);
    }

    protected IEnumerator EndSequence() {
        Destroy(gameObject);
        UICamera.EnableInput();
        yield break;
    }

    private void Update() {
        visualPivot.position = animatedPosition + new Vector3(0f, 0f, z - 30f);
    }
}
