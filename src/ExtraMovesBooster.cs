/*
 * Drives the extra-moves booster, either after the player accepts it or at once. With
 * waitForPlayerInput the booster slides in and a prompt waits for an answer. A refusal slides it
 * back out, destroys the object and reports didUseBooster(false). Otherwise, or on acceptance, the
 * label pops in and the shared intro runs. AddMoves then grants Moves extra moves one at a time,
 * the booster exits to the right, and didUseBooster(true) is reported.
 */
using Fibers;
using Spine;
using Spine.Unity;
using System.Collections;
using System;
using VelviNia.Foundation;
using VelviNia.Validation;
using UnityEngine;

public class ExtraMovesBooster : BoosterAnimation {

    [SerializeField]
    protected UILabel movesLabel;
    [SerializeField][OptionalSerializedField]
    protected BounceAnimation touchHand;

    /// <summary>
    /// Both fibers are terminated in OnDisable, so their animations stop with the object.
    /// </summary>
    private Fiber titleAnimationFiber = new Fiber();
    private Fiber movesLabelFiber = new Fiber();

    protected virtual int Moves {
        get { return 5;  }
    }

    private void OnDisable() {
        titleAnimationFiber.Terminate();
        movesLabelFiber.Terminate();
    }

    public IEnumerator Animate(GameView gameView, int numActions,
                                bool waitForPlayerInput, Action<bool> didUseBooster) {
        // Registers a callback with the running fiber that terminates the title fiber on exit.
        yield return new Fiber.OnExit(() =>
        {
            titleAnimationFiber.Terminate();
        });

        visualPivot.gameObject.SetActive(false);
        yield return null;
        bool useBooster = false;
        movesLabel.gameObject.SetActive(false);

        if (touchHand != null) {
            touchHand.gameObject.SetActive(false);
        }

        spineObject.PlayAnimation(0, "closed", false);
        // If the player already watched the booster slide in, StartSequence must not move it to
        // the center again.
        bool moveToCenter = !waitForPlayerInput;                

        if (waitForPlayerInput) {
            gameView.SetBoosterMessageText(L.Get("Press anywhere to ask Nermal for help and get 5 extra moves!"));

            // The button is hidden during the tutorial step for using this booster.
            bool showButton = !gameView.board.IsCurrentTutorialStep(TutorialDismissType.UseBoosterExtraMoves);

            gameView.ShowBoosterMessage(StartBoosterType.ExtraMoves,
                showMessage: true, showButton: showButton,
                boardVisibility: GameView.BoardVisibilityFlag.OutOfFocus);

            spineObject.PlayAnimation(0, "closed", true);

            visualPivot.gameObject.SetActive(true);
            visualPivot.position = new Vector3(0,
                gameView.GetElementSize().y * -0.5f - visualSize, 0.0f);

            visualPivot.localScale = Vector3.one * 0.1f;
            // Input is locked only for the 0.3 s slide-in, then unlocked so the player can answer
            // the prompt.
            UICamera.DisableInput();
            yield return MoveAndScaleBooster(gameView.transform.position + 
                new Vector3(0f, 0f, 0f), 1f, Database.Curves.easeInOut, 0.3f);
            UICamera.EnableInput();
            if (touchHand != null) {
                touchHand.gameObject.SetActive(true);
            }

            yield return gameView.board.WaitForUserAcceptance(delegate (bool accepted) {
                if (touchHand != null) {
                    touchHand.gameObject.SetActive(false);
                }

                useBooster = accepted;
            });


            if (!useBooster) {
                UICamera.DisableInput();

                // A refusal slides the booster back below the view and shrinks it to zero scale.
                yield return MoveAndScaleBooster(new Vector3(0f,
                    gameView.GetElementSize().y * -0.5f - visualSize, 0f), 0.0f,
                    Database.Curves.easeInOut, 0.3f);

                UICamera.EnableInput();
            }
        } else {
            gameView.SetBoosterMessageText(string.Empty);
            useBooster = true;
        }

        if (titleAnimationFiber != null) titleAnimationFiber.Terminate();
        gameView.ShowBoosterMessage(StartBoosterType.ExtraMoves, showMessage: false, showButton: false,
                                    boardVisibility: GameView.BoardVisibilityFlag.Normal);

        // EndSequence turns input back on and destroys the object before the manager is told. The
        // callback therefore runs on an object already scheduled for destruction.
        if (false == useBooster) {            
            // User changed is mind, so let him use another booster.
            UICamera.DisableInput();
            yield return EndSequence();

            // Tell the booster manager that we didn't use it.
            didUseBooster(false);
            yield break;
        }
        // Continue if booster wasn't cancelled.

        spineObject.PlayAnimation(0, "open", false);
        movesLabel.gameObject.SetActive(true);
        // The label grows from zero to its current scale over 0.5 s on its own fiber, so it
        // animates alongside the intro.
        movesLabelFiber.Start(FiberAnimation.ScaleTransform(movesLabel.transform,
            Vector3.zero, movesLabel.transform.localScale, null, 0.5f));
        spineObject.AddAnimationInQueue(0, "open_idle", true);
        // Started as a Unity coroutine, so the sound delayed by 0.6 s plays in parallel with the
        // fiber sequence.
        StartCoroutine(PlayExtraMovesSound());

        yield return StartSequence(gameView, L.Get("Extra"), L.Get("Moves"), 0f, 0.5f,
            moveToCenter: moveToCenter);

        yield return FiberHelper.Wait(0.7f);

        yield return AddMoves();

        Vector3 target = visualPivot.position;
        // Exit target: x is half the element width plus visualSize, e.g. 400 + 300 = 700 for an
        // 800-wide element, keeping the current y and z.
        target.x = gameView.GetElementSize().x * 0.5f + visualSize;
        yield return MoveAndScaleBooster(target, 1f, Database.Curves.easeInOut, 0.5f);

        yield return EndSequence();

        // Tell the booster manager that we used it.
        didUseBooster(true);
    }

    /// <summary>
    /// Each pass plays a hop, updates the remaining count and grants one move. With Moves = 5 the
    /// label reads +4, +3, +2, +1, and on the fifth pass it is hidden and the cute face animations
    /// are queued.
    /// </summary>
    protected virtual IEnumerator AddMoves() {
        for (int i = 0; i < Moves; i++) {
            spineObject.PlayAnimation(0, "one_moves", false);

            if (i < Moves - 1) {
                movesLabel.text = string.Format("+{0}", Moves - (i + 1));
            } else {
                movesLabel.gameObject.SetActive(false);
                spineObject.AddAnimationInQueue(0, "cute_face", false);
                spineObject.AddAnimationInQueue(0, "cute_face_idle", true);
            }

            yield return SpawnAndAddMove();

            // Counter sounds follow the index; an index of 4 or more plays the fifth sound, and
            // with Moves = 1 only the first plays.
            if (i == 0) {
                Database.Sounds.ExtraMovesCounter1.Play();
            } else if (i == 1) {
                Database.Sounds.ExtraMovesCounter2.Play();
            } else if (i == 2) {
                Database.Sounds.ExtraMovesCounter3.Play();
            } else if (i == 3) {
                Database.Sounds.ExtraMovesCounter4.Play();
            } else {
                Database.Sounds.ExtraMovesCounter5.Play();
            }
        }

        yield return FiberHelper.Wait(0.5f);
    }

    /// <summary>
    /// The move is added only after the flying effect finishes, so the score bar changes as each
    /// effect lands.
    /// </summary>
    private IEnumerator SpawnAndAddMove() {
        SpawnedEffect spawnedMove = SingletonAsset<EffectManager>.Instance.SpawnAddMove(movesLabel.transform.position, movesLabel.gameObject.layer);

        yield return spawnedMove.WaitUntilFinished();

        ManagerRepository.Get<LevelSession>().AddExtraMoves(1);
        GameView.Instance.GetActiveScoreBar().UpdateUI();
        GameView.Instance.GetActiveScoreBar().FlashMoves();
    }

    protected IEnumerator PlayExtraMovesSound() {
        yield return new WaitForSeconds(0.6f);

        Database.Sounds.ExtraMovesBooster.Play();
    }
}
