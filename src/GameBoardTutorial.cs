/*
 * Drives a level's scripted tutorial steps on the board. ApplyTutorialStep advances to the next
 * step: it masks every cell except the step's active cells, walks a chain of drag-compatible cells
 * from the step's start cell, animates the finger along it, then raises the board's
 * TutorialStepStarted. RefreshTutorialStep rebuilds that chain for the last applied step after the
 * board changes. OnPress pauses the finger while the player presses, and OnResolveDraggedChain
 * ends the step. tutorialStepIndex is the next step to apply and lastTutorialStepIndex the one
 * applied; currentTutorialStep becomes null once the steps run out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameBoardTutorial 
{

	private GameBoard gameBoard;
	private Level level;
	private TutorialFinger tutorialFinger;

	// tutorial
	private TutorialStep currentTutorialStep;
	private int tutorialStepIndex;
	private int lastTutorialStepIndex;
	private List<Hex> currentTutorialChain = new List<Hex>();

	public GameBoardTutorial(GameBoard pGameBoard, Level pLevel, TutorialFinger pTutorialFinger)
	{
		gameBoard = pGameBoard;
		level = pLevel;
		tutorialFinger = pTutorialFinger;
	}

	/// <summary>
	/// With the default of false, every cell is unmasked and gets grass enabled.
	/// </summary>
	void ClearTutorialMask(bool masked = false)
	{
		foreach (var cell in gameBoard.BoardCells) {
			cell.Masked = masked;
			cell.GrassEnabled = !masked;
		}
	}
	
	public void ApplyTutorialStep()
	{
		ClearTutorialMask();
		
		currentTutorialChain.Clear();
		

		tutorialFinger.StopAnimation();
		
		// Past the end, the step is cleared and the finger hidden. The early return leaves the
		// index unchanged, so further calls keep landing here.
		if (tutorialStepIndex >= level.tutorialSteps.Count) {
			currentTutorialStep = null;
			tutorialFinger.gameObject.SetActive(false);
			return;
        }
		else {
			var step = level.tutorialSteps[tutorialStepIndex];
			currentTutorialStep = step;
			
			// find new mask cells
			if (step.activeCells.Count > 0) {
				// Reached only when the step lists active cells; otherwise the board stays as
				// ClearTutorialMask left it.
				foreach(var cell in gameBoard.BoardCells) {
					cell.Masked = true;
					cell.GrassEnabled = true;
				}
				// Active cells are unmasked with grass turned off, the reverse of the rest of the
				// board.
				foreach(int cellIndex in step.activeCells) {
					gameBoard.BoardCells[cellIndex].Masked = false;
					gameBoard.BoardCells[cellIndex].GrassEnabled = false;
				}
			}
			
			if (step.fingerStartIndex >= 0) {
				ConstructChain (gameBoard.BoardCells [step.fingerStartIndex], currentTutorialChain);
				
				List<Vector3> points = new List<Vector3> ();
				foreach (Hex cell in currentTutorialChain) {
					// Each finger point is the cell's world position shifted 15 units along
					// negative z.
					points.Add (cell.transform.position + Vector3.back * 15);
				}
				tutorialFinger.StartAnimation (points);
				
			}

			OnTutorialStepStarted (step);
		}
		lastTutorialStepIndex = tutorialStepIndex;
		tutorialStepIndex++;
	}

	/// <summary>
	/// Rebuilds the finger path for the last applied step after the board changed. Does nothing
	/// before the first step, after the last one or while the player is pressing.
	/// </summary>
	public void RefreshTutorialStep()
	{
		// no update required at first step, nor once the last step is passed
		if (tutorialStepIndex == 0 || currentTutorialStep == null) {
			return;
		}
		
		// The chain is cleared even while paused, so TutorialChainCount returns 0 and
		// TutorialChainFulfilled returns false until a refresh runs unpaused.
		currentTutorialChain.Clear();
		
		if (tutorialFinger.paused) {
			return;
		}
		
		tutorialFinger.StopAnimation();
		
		var step = level.tutorialSteps [lastTutorialStepIndex];
		currentTutorialStep = step;
		if (step.fingerStartIndex >= 0) {
			ConstructChain (gameBoard.BoardCells [step.fingerStartIndex], currentTutorialChain);
			
			List <Vector3> points = new List<Vector3>();
			foreach (Hex cell in currentTutorialChain)
			{
				points.Add (cell.transform.position + Vector3.back * 15);
			}
			tutorialFinger.StartAnimation (points);
		}
	}
	
	public bool IsCurrentTutorialStep(TutorialDismissType? dismissType = null) {
		if (currentTutorialStep == null) {
			return false;
		}
		if (dismissType.HasValue) {
			return currentTutorialStep.dismissType == dismissType.Value;
		}
		return true;
	}
	
	public bool IsTutorialStep(TutorialStep step, TutorialDismissType dismissType) {
		if (step == null) {
			return false;
		}
		return step.dismissType == dismissType;
	}
	
	public bool HasTutorial()
	{
		return level.tutorialSteps.Count > 0;
	}
	
	public bool IsLastTutorialStep()
	{
		// Also true for a level with no steps, and as soon as the final step has been applied.
		return tutorialStepIndex >= level.tutorialSteps.Count;
	}
	
	public int TutorialChainCount ()
	{
		return currentTutorialChain.Count;
	}
	
	/// <summary>
	/// Order is ignored and extra dragged cells are allowed, but an empty chain never counts as
	/// fulfilled.
	/// </summary>
	public bool TutorialChainFulfilled(List<Hex> draggedCells)
	{
		if (currentTutorialChain.Count <= 0) {
			return false;
		}
		foreach (Hex hex in currentTutorialChain) {
			if (!draggedCells.Contains(hex)) {
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Greedy walk: adds the cell, then follows only the first unvisited, unmasked, drag-compatible
	/// neighbour, with no backtracking. A cell is not added when the previous one holds a Muffin,
	/// so a muffin ends the chain; for start A, muffin neighbour B and a further neighbour C, the
	/// chain is A, B.
	/// </summary>
	void ConstructChain(Hex cell, List<Hex> chain) {
		
		// muffins are always at end of chain, no continuation allowed
		if (chain.Count > 0 && chain[chain.Count-1].piece.Type == PieceType.Muffin) {
			return;
		}
		
		IEnumerable<Hex> neighboors = cell.GetActiveNeighboors();
		
		chain.Add(cell);
		
		foreach (Hex neighboor in neighboors) {
			if(!chain.Contains(neighboor) && neighboor != null && !neighboor.Masked && gameBoard.AreCellsDragCompatible(cell, neighboor)) {
				ConstructChain(neighboor, chain);
				return;
			}
		}
	}
	
	public void OnResolveDraggedChain ()
	{
		tutorialFinger.StopAnimation();
		if(IsCurrentTutorialStep(null))
		{
			OnTutorialStepCompleted(currentTutorialStep);
		}
	}
	
	public int GetSpawnBeeIndex()
	{
		if(IsCurrentTutorialStep(null))
		{
			return currentTutorialStep.spawnBeeAtIndex;
		}
		// Returns -1 when no step is active.
		return -1;
	}
	
	void OnTutorialStepStarted (TutorialStep step)
	{
		if (gameBoard.TutorialStepStarted != null) {
			gameBoard.TutorialStepStarted(step);
		}
	}
	
	void OnTutorialStepCompleted (TutorialStep step)
	{
		// Only steps that masked the board clear the mask and raise TutorialStepCompleted.
		if (step.activeCells.Count > 0) {
			ClearTutorialMask();
			if (gameBoard.TutorialStepCompleted != null) {
				gameBoard.TutorialStepCompleted(step);
			}
		}
	}

	public void OnPress(bool pressed)
	{
		tutorialFinger.paused = pressed;
	}
}
