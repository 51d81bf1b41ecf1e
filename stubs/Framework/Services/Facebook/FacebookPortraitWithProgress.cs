// Stand-in for the maker's Facebook portrait widget (FacebookPortraitWithProgress): no picture can be loaded without a session, the default face stays.
using System;
using UnityEngine;

public class FacebookPortraitWithProgress : MonoBehaviour
{
	/// <summary>
	/// The loading indicator shown while a picture loads.
	/// </summary>
	public Transform progress;

	/// <summary>
	/// Asks for a user's picture; with no session none loads and the callback gets false.
	/// </summary>
	public void Load(FacebookClient facebookClient, string facebookId, Action<bool> callback)
	{
		if (progress != null)
		{
			progress.gameObject.SetActive(false);
		}
		if (callback != null)
		{
			callback(facebookClient != null && facebookClient.IsSessionValid);
		}
	}
}
