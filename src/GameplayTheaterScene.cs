/*
 * Subscribes to GameEventManager in Initialize and turns three event types into virtual calls.
 * PieceCleared becomes OnClearedPiece, with the session's remaining count for the piece's colour.
 * ChainResolved becomes OnDraggedChain, with the chain's length. GoalAchieved becomes
 * OnLevelCompleted. The base versions play animations on Actor, which falls back to the theater's
 * Valvavan when none is assigned. Initialize is expected once per scene, and OnDestroy removes the
 * subscription.
 */
using System.Collections.Generic;
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// The stage scene for one goal type. It passes the board's events to its actor: a chain dragged,
/// a piece cleared (with what is left to collect of its colour) and the level won. Scenes for
/// particular goals override the On methods.
/// </summary>
public class GameplayTheaterScene : MonoBehaviour
{
    [SerializeField] private GoalType goalType;
    [SerializeField] private TheaterActor actor;

    private GameEventManager gameEventManager;

    public virtual GoalType GoalType
    {
        get { return goalType; }
    }

    public TheaterActor SceneActor
    {
        get { return Actor; }
    }

    protected TheaterActor Actor
    {
        get { return actor; }
        set { actor = value; }
    }

    protected ValvavanActor Valvavan
    {
        get { return GameplayTheater.Instance.Valvavan; }
    }

    public virtual void Initialize()
    {
        // The fallback is resolved at Initialize time, so GameplayTheater.Instance must exist by
        // then.
        if (actor == null)
        {
            actor = Valvavan;
        }
        gameEventManager = ManagerRepository.Get<GameEventManager>();
        gameEventManager.OnGameEvent += HandleGameEvent;
    }

    protected virtual void OnDestroy()
    {
        if (gameEventManager != null)
        {
            gameEventManager.OnGameEvent -= HandleGameEvent;
        }
    }

    private void HandleGameEvent(GameEvent e)
    {
        switch (e.type)
        {
            case GameEventType.PieceCleared:
                if (e.context is GameBoard.ClearedPieceArgs)
                {
                    Piece piece = ((GameBoard.ClearedPieceArgs)e.context).piece;
                    if (piece != null)
                    {
                        // A piece whose type has no colour is looked up as PieceColor.Unknown, and
                        // OnClearedPiece receives whatever remaining count the session returns for
                        // that colour.
                        PieceColor color = piece.Type.HasColor() ? piece.PieceColor : PieceColor.Unknown;
                        OnClearedPiece(piece, ManagerRepository.Get<LevelSession>().GetCollectRemaining(color), color);
                    }
                }
                break;
            case GameEventType.ChainResolved:
                var chain = e.context as List<Hex>;
                // A context that is not a List<Hex> counts as a chain of 0, and a chain of 0 plays
                // nothing.
                OnDraggedChain(chain != null ? chain.Count : 0);
                break;
            case GameEventType.GoalAchieved:
                OnLevelCompleted();
                break;
        }
    }

    /// <summary>
    /// Does nothing in the base class. Scenes that react to collecting override it and receive the
    /// count left after this piece.
    /// </summary>
    protected virtual void OnClearedPiece(Piece piece, int remaining, PieceColor color = PieceColor.Unknown)
    {
    }

    protected virtual void OnDraggedChain(int piecesOnChain)
    {
        // Both a missing actor and an empty chain skip the animation.
        if (Actor != null && piecesOnChain > 0)
        {
            Actor.PlayDraggedChain(piecesOnChain);
        }
    }

    protected virtual void OnLevelCompleted()
    {
        if (Actor != null)
        {
            Actor.PlayWin();
        }
    }
}
