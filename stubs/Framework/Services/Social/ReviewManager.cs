// Stand-in for the maker's review prompt (ReviewManager, VelviNia.RateUs): runs are counted, but there is no store to review in, so the prompt is never shown.
using System;
using System.Collections;

public class ReviewManager
{
	/// <summary>
	/// Map returns after progress counted this session.
	/// </summary>
	public int RunsMarked { get; private set; }

	/// <summary>
	/// Counts a run that made progress; the callback hears whether a review prompt was shown (never).
	/// </summary>
	public IEnumerator MarkRun(Action<bool> didShow)
	{
		RunsMarked++;
		if (didShow != null)
		{
			didShow(false);
		}
		yield break;
	}
}
