/*
 * Cycles a UI element's colour forever on a fiber that is started in Start and terminated in
 * OnDestroy. Each round animates toward a target colour over transitionTime, shaped by
 * animationCurve, waits pauseBetweenTansitions seconds, and then picks a different random entry
 * from colours as the next target. imageTargetType chooses which UI component receives the colour.
 */
using System.Collections.Generic;
using Fibers;
using UnityEngine;

public class ColourChanger : MonoBehaviour
{
    public enum ImageTargetType
    {
        Sprite,
        TextureQuad,
        ResourceQuad
    }

    public ImageTargetType imageTargetType;
    public List<Color> colours;
    public float transitionTime;
    public float pauseBetweenTansitions = 5f;
    public AnimationCurve animationCurve;

    /// <summary>
    /// Both colours start equal, so the first transition changes nothing visible until a new target
    /// has been chosen.
    /// </summary>
    private Color currentColour = new Color(1f, 0.1f, 0.1f);
    private Color targetColour = new Color(1f, 0.1f, 0.1f);
    
    private Fiber myFiber = new Fiber();


    void Start()
    {
        myFiber.Start(UpdateCr());
    }

    private void OnDestroy()
    {
        myFiber.Terminate();
    }

    System.Collections.IEnumerator UpdateCr()
    {
        while (true)
        {
            yield return FiberAnimation.Animate(transitionTime, animationCurve, (t) =>
            {
                // Each step lerps from the already moved current colour, so the blend compounds
                // and lands on the target when t reaches 1.
                currentColour = Color.Lerp(currentColour, targetColour, t);
                if (imageTargetType == ImageTargetType.TextureQuad)
                {
                    GetComponent<UITextureQuad>().Color = currentColour;
                }
                else if (imageTargetType == ImageTargetType.ResourceQuad)
                {
                    GetComponent<UIResourceQuad>().Color = currentColour;
                }
                else
                {
                    GetComponent<UISprite>().Color = currentColour;
                }
            }, false);
            
            yield return FiberHelper.Wait(pauseBetweenTansitions);

            // find a new target color
            yield return GetNewTargetColour();
        }
    }

    System.Collections.IEnumerator GetNewTargetColour()
    {
        var randomColour = colours.GetRandom();
        // Rerolls until the pick differs from the current target, waiting one frame between tries.
        while (AreColoursEqual(targetColour, randomColour))
        {
            randomColour = colours.GetRandom();
            yield return null;
        }

        this.targetColour = randomColour;
    }
    
    private bool AreColoursEqual(Color colorA, Color colorB)
    {
        // for this situation, comparing by way of the Equals method works,
        // but keep in mind the way precision errors can affect things.
        if (colorA == colorB) { return true; }
        return false;
    }
    
}
