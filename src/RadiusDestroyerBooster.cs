using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bomb booster: the player taps the cell to bomb, the bomber flies there and blows up that
/// cell and its neighbours. Tapping the booster button again cancels; didUseBooster tells which.
/// </summary>
public class RadiusDestroyerBooster : BoosterAnimation
{
    public IEnumerator Animate(GameView gameView, Action<bool> didUseBooster)
    {
        visualPivot.gameObject.SetActive(false);
        spineObject.PlayAnimation(0, "idle", true);

        // The button stays hidden while the tutorial step that teaches the bomb runs.
        bool showButton = !gameView.board.IsCurrentTutorialStep(TutorialDismissType.UseBoosterBomb);
        gameView.SetBoosterMessageText("Tap a piece to blow it up!");
        gameView.ShowBoosterMessage(StartBoosterType.RadiusDestroyer, true, showButton, GameView.BoardVisibilityFlag.InFocus);

        var selection = new List<Hex>();
        yield return gameView.board.WaitForSelectingCellToBomb(selection);

        gameView.ShowBoosterMessage(StartBoosterType.RadiusDestroyer, false, false, GameView.BoardVisibilityFlag.Normal);

        if (selection.Count == 0 || selection[0] == null)
        {
            // Cancelled: nothing is used.
            yield return EndSequence();
            didUseBooster(false);
            yield break;
        }

        Hex target = selection[0];
        UICamera.DisableInput();
        visualPivot.gameObject.SetActive(true);
        visualPivot.transform.position = new Vector3(0f, gameView.GetElementSize().y * -0.5f - visualSize, 0f);
        visualPivot.transform.localScale = Vector3.one * 0.1f;
        animatedPosition = visualPivot.transform.position;
        Database.Sounds.boosterActivated.Play();
        yield return MoveAndScaleBooster(target.transform.position, 0.6f, Database.Curves.easeInOut, 0.5f);
        visualPivot.gameObject.SetActive(false);

        didUseBooster(true);
        yield return gameView.board.DetonateBomberBee(target);

        yield return EndSequence();
    }
}
