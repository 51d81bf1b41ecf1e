using System.Collections;
using Fibers;
using VelviNia.Foundation;
using UnityEngine;

/// <summary>
/// Sends the tournament score that was kept after a won level. On success it closes with 1 and the
/// tournament map goes on; on failure the retry pivot shows, and Dismiss closes with 0 (back to
/// the map) keeping the score for the next time.
/// </summary>
public class TournamentSubmitScoreView : UIView
{
	public GameObject waitPivot;
	public GameObject retryPivot;

	private readonly Fiber submitFiber = new Fiber();

	protected override void ViewLoad(object[] parameters)
	{
		submitFiber.Start(Submit());
	}

	protected override void ViewWillDisappear()
	{
		submitFiber.Terminate();
	}

	private void EnablePivot(GameObject pivot)
	{
		waitPivot.SetActive(pivot == waitPivot);
		retryPivot.SetActive(pivot == retryPivot);
	}

	private IEnumerator Submit()
	{
		EnablePivot(waitPivot);
		object error = null;
		yield return ManagerRepository.Get<TournamentManager>().SubmitPersistedScore(err => error = err);
		if (error != null)
		{
			EnablePivot(retryPivot);
		}
		else
		{
			Close(1);
		}
	}

	private void RetryClicked(UIEvent e)
	{
		submitFiber.Start(Submit());
	}

	private void DismissClicked(UIEvent e)
	{
		Close(0);
	}
}
