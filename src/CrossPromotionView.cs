/// <summary>
/// A promoted game's popup as its asset bundle brings it ("{ID}AdView", e.g. CookieCatsAdView). It
/// closes with 1 to visit the game's store page and 0 to dismiss.
/// </summary>
public class CrossPromotionView : UIView
{
	private void Dismiss(UIEvent e)
	{
		Close(0);
	}

	private void VisitStore(UIEvent e)
	{
		Close(1);
	}
}
