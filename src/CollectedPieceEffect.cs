/*
 * Shows a collected piece flying to a target. The sprite for the piece colour is turned on, then
 * the object shrinks from 1.8 times its scale to zero while moving to the given end position, both
 * over 0.3 seconds. parameters[0] must be a PieceColor and parameters[1] a Vector3. A colour
 * without its own sprite ends the coroutine with every sprite hidden.
 */
using Fibers;
using System.Collections;
using UnityEngine;

public class CollectedPieceEffect : SpawnedEffect
{
    [SerializeField]
    public AnimationCurve scaleCurve;

    [SerializeField]
    public AnimationCurve moveCurve;

    [SerializeField]
    private UISprite foodRedSprite;

    [SerializeField]
    private UISprite foodBlueSprite;

    [SerializeField]
    private UISprite foodGreenSprite;

    [SerializeField]
    private UISprite foodPinkSprite;

    [SerializeField]
    private UISprite foodYellowSprite;

    private Vector3 originalScale;

    protected override IEnumerator AnimationLogic(params object[] parameters)
    {
        // Hiding all five first leaves only the sprite chosen below visible.
        foodRedSprite.gameObject.SetActive(false);
        foodBlueSprite.gameObject.SetActive(false);
        foodGreenSprite.gameObject.SetActive(false);
        foodPinkSprite.gameObject.SetActive(false);
        foodYellowSprite.gameObject.SetActive(false);

        var color = (PieceColor)parameters[0];
        if (color == PieceColor.Red)
        {
            foodRedSprite.gameObject.SetActive(true);
        }
        else if (color == PieceColor.Green)
        {
            foodGreenSprite.gameObject.SetActive(true);
        }
        else if (color == PieceColor.Blue)
        {
            foodBlueSprite.gameObject.SetActive(true);
        }
        else if (color == PieceColor.Yellow)
        {
            foodYellowSprite.gameObject.SetActive(true);
        }
        else if (color == PieceColor.Pink)
        {
            foodPinkSprite.gameObject.SetActive(true);
        }
        else
        {
            yield break;
        }

        var endPosition = (Vector3)parameters[1];
        var startPosition = this.transform.position;
        // The scale is saved before the shrink drives it to zero.
        originalScale = this.transform.localScale;
        // The exit handler puts the saved scale back when the fiber leaves, so a later run does
        // not start from zero size.
        yield return new Fiber.OnExit(() =>
        {
            this.transform.localScale = this.originalScale;
        });

        yield return FiberHelper.RunParallel(
            FiberAnimation.ScaleTransform(this.transform, this.transform.localScale * 1.8f, Vector3.zero, this.scaleCurve, 0.3f),
            FiberAnimation.MoveTransform(this.transform, startPosition, endPosition, this.moveCurve, 0.3f));
    }
}
