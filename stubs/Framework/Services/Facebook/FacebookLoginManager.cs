// Stand-in for the maker's Facebook sign-in flow (FacebookLoginManager): the login never succeeds, so no game-server user is registered.
using System.Collections;
using UnityEngine;

public class FacebookLoginManager
{
	private readonly FacebookClient facebookClient;
	private readonly CloudClient cloudClient;

	public FacebookLoginManager(FacebookClient facebookClient, CloudClient cloudClient)
	{
		this.facebookClient = facebookClient;
		this.cloudClient = cloudClient;
	}

	public bool IsLoggedInAndUserRegistered
	{
		get { return facebookClient.IsSessionValid && cloudClient.HasValidUser; }
	}

	/// <summary>
	/// Tries the Facebook login (which fails) and ends unsuccessful: IsLoggedInAndUserRegistered
	/// stays false, as after a refused or cancelled login.
	/// </summary>
	public IEnumerator EnsureLoggedInAndUserRegistered()
	{
		if (IsLoggedInAndUserRegistered)
		{
			yield break;
		}
		object error = null;
		yield return facebookClient.LoginCr(err => error = err);
		if (error != null)
		{
			Debug.Log("Facebook stand-in: not logged in (" + error + ")");
		}
	}
}
