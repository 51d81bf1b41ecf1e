/*
 * Supplies the age check with its configuration and views: the age view, and a message box when
 * the player is below the required age.
 */
using VelviNia.AgeInfo;
using VelviNia.AgeInfo.UI;

namespace Synetro
{
    public class AgeInfoManagerProvider : AgeInfoManager.IDataProvider
    {
        public AgeInfoManagerProvider(ConfigurationManager configurationManager)
        {
            // Config is read once here, so a later replacement of the configuration's age settings
            // is not seen.
            Config = configurationManager.Config.AgeInfoConfig;
        }

        public AgeInfoConfig Config { get; private set; }

        public UIViewManager.UIViewState ShowAgeInfoView(AgeInfoManager.IDataProvider provider)
        {
            return UIViewManager.Instance.ShowView<AgeInfoView>(provider);
        }

        public void ShowInvalidAgeView()
        {
            UIViewManager.Instance.ShowView<MessageBoxView>(L.Get("Unable to continue"), L.Get("You must be at least 13 to play ElraTro"), L.Get("Ok"));
        }

        public void LogAgeInfo(int year)
        {
            
        }
    }
}
