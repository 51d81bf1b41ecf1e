// Stand-in for the Facebook SDK client (FacebookClient): never logged in; every call that needs a session answers an error.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FacebookClient
{
	public const string NotLoggedInError = "Not logged in to Facebook";

	/// <summary>
	/// Raised after a login or logout; a session never starts here, so never raised.
	/// </summary>
	public event Action FacebookLogin;

	public event Action FacebookLogout;

	public bool IsSessionValid
	{
		get { return false; }
	}

	/// <summary>
	/// Tries to log in: there is no Facebook to reach, so the attempt fails on the next frame and the
	/// callback gets the error.
	/// </summary>
	public IEnumerator LoginCr(Action<object> callback)
	{
		yield return null;
		Debug.Log("Facebook stand-in: login failed (no network)");
		if (callback != null)
		{
			callback("Could not connect to Facebook");
		}
	}

	public void ShowFacebookViewForInvitingFriends(Action<object> callback)
	{
		if (callback != null)
		{
			callback(NotLoggedInError);
		}
	}

	/// <summary>
	/// Loads a user's picture: without a session none can be loaded, so the callback gets the error
	/// and no texture.
	/// </summary>
	public IEnumerator LoadPortrait(string facebookId, Action<object, Texture2D> callback)
	{
		yield return null;
		if (callback != null)
		{
			callback(NotLoggedInError, null);
		}
	}

	public IEnumerator PostOpenGraphStoryCr(string action, string objectType, string objectIdOrUrl, Dictionary<string, string> properties, Action<object> callback)
	{
		yield return null;
		if (callback != null)
		{
			callback(NotLoggedInError);
		}
	}
}
