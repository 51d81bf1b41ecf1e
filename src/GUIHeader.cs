/// <summary>
/// An attribute that stores the title string passed to its constructor.
/// </summary>
public class GUIHeader : System.Attribute
{
	public string title;

	public GUIHeader(string s)
	{
		title = s;
	}
}
