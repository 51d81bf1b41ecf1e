/*
 * Explains the unlimited lives offer using LivesConfig values and, on continue, opens the coin
 * shop before closing.
 */
using VelviNia.PuzzleGames.UserInterface;
using VelviNia.PuzzleGames.UserInterface.Popups;

public class UnlimitedLivesView : UIView 
{
    public UILabel description;

    protected override void ViewLoad(object[] parameters)
    {
        LivesConfig config = Synetro.ConfigurationManager.Get<LivesConfig>();
        System.TimeSpan timeSpan   = System.TimeSpan.FromSeconds(config.InfiniteLivesDurationInSeconds);

        // Truncated to whole hours: 7200 seconds gives 2, and 5400 gives 1.
        int hours = (int)timeSpan.TotalHours;

        description.text = string.Format(L.Get("Buy {0} or more coins and receive {1} hours of Unlimited Lives!"), config.MinCoinsPurchForInfLives, hours);

    }

    private void ButtonCloseClicked(UIEvent e)
    {
        Close(ViewResult.No);
    }

    private void ButtonContinueClicked(UIEvent e)
    {
        // The analytics data marks the shop as opened from this view, with levelId -1 and no gate
        // level.
        CoinShopDataForAnalytics coinShopData = new CoinShopDataForAnalytics()
        {
            location = CoinShopLaunchLocation.UnlimitedLivesView,
            levelId = -1,
            isGateLevel = false
        };
        UIViewManager.Instance.ShowView<ShopView>(ViewResult.No, coinShopData);
        Close(ViewResult.No);
    }
}
