/*
 * Drives the valvavanSpine animation during a level and picks its looping animation from the moves
 * left. Initialize must run first: it stores the session and board, subscribes to game events and
 * the board's tutorial steps, and sets the first animation; OnDestroy removes the same handlers.
 * The face hides while a tutorial step runs and shows again when it completes.
 */
using FibersCommand;
using VelviNia.Foundation;
using UI;
using UnityEngine;

public class ValvavanFace : MonoBehaviour
{
    [SerializeField] private SkeletonAnimation valvavanSpine;
    [SerializeField] private Transform pivot;

    private LevelSession session;
    private GameBoard gameBoard;

    public void Initialize(LevelSession session, GameBoard gameBoard)
    {
        this.session = session;
        this.gameBoard = gameBoard;
        
        ManagerRepository.Get<GameEventManager>().OnGameEvent += HandleGameEvent;
        gameBoard.TutorialStepStarted += HandleTutorialStepStarted;
        gameBoard.TutorialStepCompleted += HandleTutorialStepCompleted;
        
        pivot.gameObject.SetActive(true);

        UpdateAnimation();
    }

    private void OnDestroy()
    {
        ManagerRepository.Get<GameEventManager>().OnGameEvent -= HandleGameEvent;
        gameBoard.TutorialStepStarted -= HandleTutorialStepStarted;
        gameBoard.TutorialStepCompleted -= HandleTutorialStepCompleted;
    }

    private void HandleTutorialStepCompleted(TutorialStep step)
    {
        pivot.gameObject.SetActive(true);
    }

    private void HandleTutorialStepStarted(TutorialStep step)
    {
        pivot.gameObject.SetActive(false);
    }

    private void HandleGameEvent(GameEvent e)
    {
        // Value changes and game loads refresh the moves-based animation, a completed level
        // switches to a looping win, and a focus event tries the punch line; the listed others do
        // nothing.
        switch (e.type)
        {
            case BlockType.ValueChange:
                UpdateAnimation();
                break;
            case BlockType.LoadGame:
                UpdateAnimation();
                break;
            case BlockType.Booster:
                break;
            case BlockType.GameObjectiveCompleted:
                break;
            case BlockType.RivalHackAbility:
                break;
            case BlockType.RivalKeyhole:
                break;
            case BlockType.ActivateTarget:
                break;
            case BlockType.LevelComplete:
                // A completed level loops "win". PlayPunchLine is then skipped because the current
                // animation is not idle.
                valvavanSpine.state.SetAnimation(0, "win", true);
                break;
            case BlockType.DoLevelPlayedOverChallengeFlow:
                break;
            case BlockType.StoneUnitHit:
                break;
            case BlockType.FriendsPointsSettled:
                break;
            case BlockType.Focused:
                PlayPunchLine();
                break;
        }
    }

    private void UpdateAnimation()
    {
        // Don't receive the real satate if this is another animation.
        var anim = valvavanSpine.state.GetCurrent(0);

        string animName;
        // With a move limit, more than 3 moves left stays idle, 1 to 3 plays "almost_loose" and 0
        // plays "loose", so 2 moves left gives "almost_loose"; other limit types stay idle.
        if (session.Level.limitType != LevelDifficulty.LimitType.Moves || session.MovesLeft > 3)
        {
            animName = "idle";
        }
        else if (session.MovesLeft > 0)
        {
            animName = "almost_loose";
        }
        else
        {
            animName = "loose";
        }

        // The animation is only replaced when its name differs, so repeated value changes don't
        // restart the loop; with nothing playing it starts idle whatever the moves.
        if (anim != null &&  anim.Animation.name != animName)
        {
            valvavanSpine.state.SetAnimation(0, animName, true);
        }
        else if (anim == null)
        {
            valvavanSpine.state.SetAnimation(0, "idle", true);
        }
    }

    public void PlayPunchLine()
    {
        if (valvavanSpine.state.GetCurrent(0).animation.name != "idle")
        {
            return; // Loser or winner animation
        }

        // The punch line plays once on track 1, layered over the idle loop on track 0.
        valvavanSpine.state.SetAnimation(1, "random_1", false);
    }
}
