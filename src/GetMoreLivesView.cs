/// <summary>
/// The lives bar's offer while the player still has lives: the same refill for coins as
/// NoMoreLivesView, under its own title.
/// </summary>
public class GetMoreLivesView : NoMoreLivesView
{
    protected override string Title
    {
        get { return L.Get("Get more lives"); }
    }
}
