/*
 * Gives the feature manager no extra targeting parameters (null) and the install attribution held
 * by the Analytics singleton.
 */
using Synetro.UI;

namespace Synetro
{
    public class FeatureManagerProvider : FeatureManager.IFeatureManagerProvider
    {
        public FeatureManagerProvider() { }

        public System.Collections.Hashtable AdditionalTargetingParameters
        {
            get { return null; }
        }

        public com.adjust.sdk.AdjustAttribution GetAdjustAttribution
        {
            get { return Analytics.Instance.AdjustAttribution; }
        }
    }
}
