/*
 * Tutorial message that highlights a step's targets through the shared mask overlay. Each step
 * change clears the previous cutouts on its own layer, disables it and sets the overlay depth to
 * this object's layer minus one. It then re-enables the layer with one cutout per mask object: a
 * rectangle padded by 20 on each axis for tutorial 2, an oval otherwise. Closing clears the
 * cutouts and the overlay before the base close.
 */
using Synetro;
using UnityEngine;
using System;

public class TournamentTutorialMessage : MapTutorialMessage
{
    const string maskOverlayLayer = "TutorialMessage";

    protected override void ChangeStep(MapTutorialStep step, Action dismissCallback)
    {
        base.ChangeStep(step, dismissCallback);

        // Clearing first means a step without mask objects leaves no highlight from the previous
        // step.
        MaskOverlay.Instance.RemoveAllCutoutsFromLayer(maskOverlayLayer);
        MaskOverlay.Instance.Disable(maskOverlayLayer);
        MaskOverlay.Instance.Depth = this.gameObject.layer - 1;

        if (step.maskObjects != null && step.maskObjects.Count > 0)
        {
            MaskOverlay.Instance.Enable(maskOverlayLayer);

            for (int i = 0; i < step.maskObjects.Count; ++i)
            {
                GameObject maskObject = step.maskObjects[i];
                MaskOverlayCutout cutout = MaskOverlay.Instance.AddCutout(maskOverlayLayer);

                Vector2 size = maskObject.GetComponent<UIElement>().Size;

                if (tutorialIndex == 2)
                {
                    size = new Vector2(size.x + 20, size.y + 20);
                    cutout.SetRectFromGameobject(maskObject, size);
                }
                else
                {
                    cutout.SetOvalFromGameObject(maskObject, size);
                }
            }
        }
    }

    protected override void Close()
    {
        MaskOverlay.Instance.RemoveAllCutoutsFromLayer(maskOverlayLayer);
        MaskOverlay.Instance.Clear();
        base.Close();
    }
}
