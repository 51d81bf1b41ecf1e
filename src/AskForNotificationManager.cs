/// <summary>
/// Asking the player to allow notifications. The game keeps only its configuration section
/// (Configuration.AskForNotificationConfig); no game file reads a value from it.
/// </summary>
public class AskForNotificationManager
{
    public class AskForNotificationConfig
    {
    }
}
