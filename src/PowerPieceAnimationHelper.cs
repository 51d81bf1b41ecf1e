/*
 * Picks the bee's next idle animation: plain Idle most of the time, and roughly every 10 real-time
 * seconds one of three special idles, drawn at random without repeat until all three have played.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerPieceAnimationHelper {

	private List<string> idleActionsForPowerBee = new List<string>();
	private float nextTimeBlastPowerIdleAction = -1;
	
	private bool ShouldShowCustomIdleAction()
	{
		// The first call only starts the 10 second timer.
		if(nextTimeBlastPowerIdleAction < 0)
		{
			nextTimeBlastPowerIdleAction = Time.realtimeSinceStartup + 10;
			return false;
		}
		
		if(Time.realtimeSinceStartup > nextTimeBlastPowerIdleAction)
		{
			nextTimeBlastPowerIdleAction = Time.realtimeSinceStartup + 10;
			return true;
		}
		
		return false;
	}
	
	public string GetNextIdleAnimationForPowerBee()
	{
		string idleAnimationName = "Idle";
		if(ShouldShowCustomIdleAction())
		{
			if(idleActionsForPowerBee.Count == 0)
			{
				idleActionsForPowerBee.Add("Idle_blink");
				idleActionsForPowerBee.Add("Idle_crazy");
				idleActionsForPowerBee.Add("Idle_laugh");
			}
			
			idleAnimationName = idleActionsForPowerBee.GetRandom();
			idleActionsForPowerBee.Remove(idleAnimationName);
		}
		
		return idleAnimationName;
	}
}
