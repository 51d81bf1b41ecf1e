/// <summary>
/// Shortcuts for the small wait dialogs: ShowProgressView opens a ProgressView with a message and
/// returns its state, CloseView closes it.
/// </summary>
public static class DialogViews
{
	public static object ShowProgressView(string message)
	{
		return UIViewManager.Instance.ShowView<ProgressView>(message);
	}

	public static void CloseView(object viewState)
	{
		UIViewManager.UIViewState state = viewState as UIViewManager.UIViewState;
		if (state != null && state.View != null)
		{
			state.View.Close(0);
		}
	}
}
