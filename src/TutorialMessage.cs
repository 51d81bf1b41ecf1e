/*
 * Shows one tutorial step as a message with a face and a background, and hides itself when tapped
 * unless the step waits for a booster. ChangeStep must run first, since Dismissed reads the stored
 * step and callback.
 */
using UnityEngine;
using VelviNia.PuzzleGames.Gameplay;

public class TutorialMessage : MonoBehaviour
{
    [SerializeField] private Transform messagePivot;
    [SerializeField]
#pragma warning disable 649
    private UILabel tapToContinue;

    [SerializeField]
    private UILabel label;

    [SerializeField]
    private GameObject blockBackground;
    [SerializeField]
    private GameObject fadeBackground;

    [SerializeField]
    private GameObject normalFace;
    [SerializeField]
    private GameObject happyFace;

    #pragma warning restore 649

    private TutorialStep step;
    private System.Action dismissCallback;

    public void ChangeStep(TutorialStep step, System.Action dismissCallback)
    {
        gameObject.SetActive(true);
        this.step = step;
        
        this.dismissCallback = dismissCallback;

        label.text = L.Get(step.message);
        // The tap hint shows only for TapToContinue; ConnectAll swaps the blocking background for
        // the fade one, and every other type blocks.
        tapToContinue.gameObject.SetActive(step.dismissType == TutorialDismissType.TapToContinue);
        blockBackground.SetActive(step.dismissType != TutorialDismissType.ConnectAll);
        fadeBackground.SetActive(step.dismissType == TutorialDismissType.ConnectAll);
        
        normalFace.SetActive(step.faceType == TutorialFaceType.Normal);
        happyFace.SetActive(step.faceType == TutorialFaceType.Happy);
    }

    public void ResizeBackgroundBlocker(Vector2 boardCenter)
    {
        // The blocker is sized to twice this element's size, and only the pivot's x moves to the
        // board centre.
        blockBackground.GetElement().SetSizeAndDoLayout(this.GetElement().Size * 2);
        Vector3 pos = messagePivot.position;
        pos.x = boardCenter.x;
        messagePivot.position = pos;
    }

    public void Completed(TutorialStep step)
    {

    }

    private void Dismissed(UIEvent e)
    {
        // Steps that wait for a bomb or extra-moves booster ignore taps, so the message stays
        // visible and the callback is not called.
        if(step.dismissType == TutorialDismissType.UseBoosterBomb || step.dismissType == TutorialDismissType.UseBoosterExtraMoves)
        {
            return;
        }
        
        gameObject.SetActive(false);

        if(dismissCallback != null)
        {
            dismissCallback();
        }
    }
}
