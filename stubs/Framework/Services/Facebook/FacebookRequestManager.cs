// Stand-in for the maker's Facebook requests (FacebookRequestManager: lives sent to friends): nothing can be sent without a session.
using System;
using System.Collections;
using System.Collections.Generic;

public class FacebookRequestManager
{
	public FacebookRequestManager(FacebookClient facebookClient)
	{
	}

	/// <summary>
	/// A day must pass between two lives to the same friend; none is ever sent, so zero.
	/// </summary>
	public TimeSpan TimeToNextSendLifeToUser(string facebookId)
	{
		return TimeSpan.Zero;
	}

	/// <summary>
	/// Answers the callback with the error on the next frame: without a session no request goes out.
	/// </summary>
	public IEnumerator SendLives(List<string> facebookIds, Action<object> callback)
	{
		yield return null;
		if (callback != null)
		{
			callback(FacebookClient.NotLoggedInError);
		}
	}
}
