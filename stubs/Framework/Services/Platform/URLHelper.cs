// Stand-in for the URL-opening helper (URLHelper): the address is handed to the engine stand-in, which records it and opens nothing.
using UnityEngine;

public static class URLHelper
{
	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}
}
