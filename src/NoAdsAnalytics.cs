/*
 * Static helpers, each of which builds one event object and passes it to the analytics instance's
 * LogEvent. Each nested class gives its event name through the Event attribute. Its values are
 * held as RequiredParam<int> properties, which the constructor sets from the helper's arguments
 * unchanged.
 */
using SynetroAnalytics;
using VelviNia.Foundation;

/// <summary>
/// Analytics events of the ad-free trial and the no-ads subscription, logged like the game's
/// other events (Analytics.cs).
/// </summary>
public static class NoAdsAnalytics
{
    /// <summary>
    /// The trial duration is passed through as given, with no conversion.
    /// </summary>
    public static void LogNoAdsSubscriptionTrialStarted(int trialDuration)
    {
        SynetroAnalytics.Instance.LogEvent(new NoAdsSubscriptionTrialStartedEvent(trialDuration));
    }

    /// <summary>
    /// Sends both the seconds left and the full trial duration. Note that the argument order here
    /// matches the constructor below.
    /// </summary>
    public static void LogNoAdsSubscriptionTrialExtended(int secondsLeft, int trialDuration)
    {
        SynetroAnalytics.Instance.LogEvent(new NoAdsSubscriptionTrialExtendedEvent(secondsLeft, trialDuration));
    }

    /// <summary>
    /// Logs how much of the trial was still left when the subscription was bought.
    /// </summary>
    public static void LogNoAdsSubscriptionSubscribed(int trialSecondsLeft)
    {
        SynetroAnalytics.Instance.LogEvent(new NoAdsSubscriptionSubscribedEvent(trialSecondsLeft));
    }

    /// <summary>
    /// The event classes are private to this wrapper, so events can only be logged through the
    /// helpers above.
    /// </summary>
    [Event("noAdsSubscriptionTrialStarted")]
    class NoAdsSubscriptionTrialStartedEvent : BasicEvent
    {
        public NoAdsSubscriptionTrialStartedEvent(int trialDuration)
        {
            TrialDuration = trialDuration;
        }
        RequiredParam<int> TrialDuration { get; set; }
    }

    [Event("noAdsSubscriptionTrialExtended")]
    class NoAdsSubscriptionTrialExtendedEvent : BasicEvent
    {
        /// <summary>
        /// secondsLeft is stored under the name TrialSecondsLeft, the same property the subscribed
        /// event uses.
        /// </summary>
        public NoAdsSubscriptionTrialExtendedEvent(int secondsLeft, int trialDuration)
        {
            TrialSecondsLeft = secondsLeft;
            TrialDuration = trialDuration;
        }
        RequiredParam<int> TrialSecondsLeft { get; set; }
        RequiredParam<int> TrialDuration { get; set; }
    }

    [Event("noAdsSubscriptionSubscribed")]
    class NoAdsSubscriptionSubscribedEvent : BasicEvent
    {
        public NoAdsSubscriptionSubscribedEvent(int trialSecondsLeft)
        {
            TrialSecondsLeft = trialSecondsLeft;
        }
        RequiredParam<int> TrialSecondsLeft { get; set; }
    }
}
