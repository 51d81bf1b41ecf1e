// Stand-in for the maker's review prompt (ReviewManager, VelviNia.RateUs): there is no store to review in, so the prompt is never shown.
using System;
using System.Collections;

public class ReviewManager
{
	/// <summary>
	/// A run that made progress; the callback hears whether a review prompt was shown (never).
	/// </summary>
	public IEnumerator MarkRun(Action<bool> didShow)
	{
		if (didShow != null)
		{
			didShow(false);
		}
		yield break;
	}
}
