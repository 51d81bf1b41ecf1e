/*
 * Spends the moves left at the end of a level as bonus boosters. Each round turns up to three
 * moves into randomly chosen booster pieces, attaches bees to them, awards points and resolves the
 * bees. Rounds repeat until LevelSession reports no moves left. Listeners hear AftermathStarted
 * before the first round and AftermathEnded one second after the last. IsInAfterMath stays true
 * while the rounds run, and the time scale is raised for the loop and then restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelviNia.Foundation;
using UnityEngine;

public class Aftermath
{
	public event Action AftermathStarted;
	public event Action AftermathEnded;
	
    public bool IsInAfterMath { get; private set; }
	
    private GameBoard gameBoard;

    private Aftermath() {}

    public Aftermath(GameBoard gameBoard)
    {
        this.gameBoard = gameBoard;
        IsInAfterMath = false;
    }

    public IEnumerator ResolveAfterMath()
    {
		OnAftermathStarted();
		
        IsInAfterMath = true;
        List<PieceType> possibleBonusBoosters = new List<PieceType> { PieceType.PowerPiece, PieceType.BombRadiusDestroyer, PieceType.ColorDestroyer };

        // -1 matches no list index, so nothing is excluded on the first draw.
        int lastBoosterIndex = -1;
        // Saved so that the 1.4 speed-up set inside the loop can be undone once every move is
        // spent.
        float originalTimeScale = Time.timeScale;
        while (GetMovesLeft() > 0)
        {
            Time.timeScale = 1.4f;
            foreach (Hex hex in gameBoard.BoardCells)
            {
                hex.markedDirections.Clear();
            }

            // Caps a round at three moves; with 7 moves left and each UseMove taking one, the
            // rounds use 3, 3 and then 1.
            int numberOfMoves = Mathf.Min(3, GetMovesLeft());

            Dictionary<Piece, Piece> pieces = new Dictionary<Piece, Piece>();
            for (int i = 0; i < numberOfMoves; i++)
            {
                int randomIndex = GetRandomIndexForBoosterType(0, possibleBonusBoosters.Count, lastBoosterIndex);
                lastBoosterIndex = randomIndex;
                PieceType boosterType = possibleBonusBoosters[randomIndex];
                Dictionary<Piece, Piece> newPieces = new Dictionary<Piece, Piece>();
                gameBoard.CreateNewPieces(boosterType, newPieces, false, 1);
                // Merges this booster's pieces into the round's collection; ToDictionary throws if
                // a key from newPieces is already present.
                pieces = pieces.Concat(newPieces).ToDictionary(x => x.Key, x => x.Value);
                ManagerRepository.Get<LevelSession>().UseMove();
				ManagerRepository.Get<GameEventManager>().Emit(GameEventType.Move);
                yield return FiberHelper.Wait(0.1f);
            }
			
            Database.Sounds.powerFoodActivated.Play();
            yield return gameBoard.AttachBees(pieces);
            // Points scale with the moves spent in the round; for example, 3 moves give 11700.
            int points = numberOfMoves * 3900;
            GivePoints(points);
            // The points are both emitted as a Points event and added to the board's TurnPoints.
            gameBoard.TurnPoints += points;
            yield return gameBoard.ResolveRemainingBeesOfTypes(possibleBonusBoosters);
        }
        Time.timeScale = originalTimeScale;
        IsInAfterMath = false;
        yield return FiberHelper.Wait(1.0f);
		OnAftermathEnded();
    }
	
	private void OnAftermathStarted()
	{
		if(AftermathStarted != null)
		{
			AftermathStarted();
		}
	}
	
	private void OnAftermathEnded()
	{
		if(AftermathEnded != null)
		{
			AftermathEnded();
		}
	}

    private int GetMovesLeft()
    {
        return ManagerRepository.Get<LevelSession>().MovesLeft;
    }

    /// <summary>
    /// Draws up to maxExclusive times from 0 to 2 and stops at the first value that differs from
    /// tryToExcludeIndex. If every draw equals it, the last draw is returned, so a repeat is
    /// unlikely but possible.
    /// </summary>
    private int GetRandomIndexForBoosterType(int minInclusive, int maxExclusive, int tryToExcludeIndex = -1)
    {
        // if min and max are same we should return the same
        int returnValue = 0;
        if (maxExclusive - minInclusive <= 0) { return returnValue; }

        // this is kind of a safegaurd. maxExclusive should be always 3
        for (int i = 0; i < maxExclusive; i++)
        {
            returnValue = UnityEngine.Random.Range(0, 3);
            if (returnValue != tryToExcludeIndex)
                break;
        }
        return returnValue;
    }

    private void GivePoints(int points)
    {
        ManagerRepository.Get<GameEventManager>().Emit(GameEventType.Points, value: points);
    }

}
