// Stand-in for the maker's Facebook requests (FacebookRequestManager: lives sent to friends): nothing can be sent without a session.
using System;
using System.Collections;
using System.Collections.Generic;

public class FacebookRequestManager
{
	private readonly FacebookClient facebookClient;
	private readonly Dictionary<string, DateTime> lifeSentUtc = new Dictionary<string, DateTime>();

	public FacebookRequestManager(FacebookClient facebookClient)
	{
		this.facebookClient = facebookClient;
	}

	/// <summary>
	/// A day must pass between two lives to the same friend; zero when none was sent.
	/// </summary>
	public TimeSpan TimeToNextSendLifeToUser(string facebookId)
	{
		DateTime sent;
		if (facebookId == null || !lifeSentUtc.TryGetValue(facebookId, out sent))
		{
			return TimeSpan.Zero;
		}
		TimeSpan left = sent.AddDays(1) - DateTime.UtcNow;
		return left > TimeSpan.Zero ? left : TimeSpan.Zero;
	}

	/// <summary>
	/// Answers the callback with the error on the next frame: without a session no request goes out.
	/// </summary>
	public IEnumerator SendLives(List<string> facebookIds, Action<object> callback)
	{
		yield return null;
		if (!facebookClient.IsSessionValid)
		{
			if (callback != null)
			{
				callback(FacebookClient.NotLoggedInError);
			}
			yield break;
		}
		foreach (string id in facebookIds)
		{
			lifeSentUtc[id] = DateTime.UtcNow;
		}
		if (callback != null)
		{
			callback(null);
		}
	}
}
