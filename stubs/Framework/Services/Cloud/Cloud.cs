// Stand-in for the game server's request channel (Cloud, Cloud.Response): requests are answered by the stand-in server (CloudServer), never over a network.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends a named request with its arguments and hands the answer to the callback as the response
/// class the caller names (the BBCloud/*Response classes read their keys from <see cref="Response"/>).
/// The answer comes one frame later, as a server round trip would; an error is a string and then the
/// response is null. What each method keeps and answers is listed on <see cref="CloudServer"/>.
/// </summary>
public class Cloud
{
	/// <summary>
	/// A server answer: the decoded JSON object in <c>data</c>, as the response classes read it.
	/// </summary>
	public class Response
	{
		protected Hashtable data;

		internal void SetData(Hashtable answer)
		{
			data = answer ?? new Hashtable();
		}
	}

	public Cloud(CloudServer server)
	{
		Server = server;
	}

	/// <summary>
	/// The stand-in server that answers; tests may read what it keeps.
	/// </summary>
	public CloudServer Server { get; private set; }

	/// <summary>
	/// Stand-in switch for tests: while true every request answers a connection error.
	/// </summary>
	public bool FailRequests { get; set; }

	/// <summary>
	/// Stand-in switch for tests: requests whose method is in this set answer a connection error
	/// (for example "challenge/submit").
	/// </summary>
	public readonly HashSet<string> FailingMethods = new HashSet<string>();

	public IEnumerator Request<T>(string method, Hashtable args, Action<object, T> callback) where T : Response, new()
	{
		yield return null;
		Hashtable answer;
		object error = Call(method, args, out answer);
		T response = null;
		if (error == null)
		{
			response = new T();
			response.SetData(answer);
		}
		if (callback != null)
		{
			callback(error, response);
		}
	}

	/// <summary>
	/// Answers at once (no frame): the error or null, and the answer's data.
	/// </summary>
	internal object Call(string method, Hashtable args, out Hashtable answer)
	{
		answer = null;
		if (FailRequests || FailingMethods.Contains(method))
		{
			Debug.Log("Cloud stand-in: " + method + " failed (stand-in set to fail)");
			return "Could not reach the server";
		}
		object error;
		answer = Server.Handle(method, args ?? new Hashtable(), out error);
		return error;
	}
}
