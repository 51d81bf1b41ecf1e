using UnityEngine;

/// <summary>
/// A wait message (parameters[0], e.g. "Submitting...") shown while a server call runs; the caller
/// closes it when the call ends.
/// </summary>
public class ProgressView : UIView
{
	public UILabel message;

	protected override void ViewLoad(object[] parameters)
	{
		message.text = parameters != null && parameters.Length > 0 ? parameters[0] as string : string.Empty;
	}
}
