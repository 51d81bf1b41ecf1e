/// <summary>
/// Read from the server config under the LocalNotificationConfig name. Each reminder kind pairs an
/// on/off flag with an hour of the day.
/// </summary>
[Synetro.ConfigProvider("LocalNotificationConfig")]
public class LocalNotificationConfig
{
    [JsonSerializable("ReturnToGameNoficationsInUse", null)]
    public bool ReturnToGameNoficationsInUse { get; set; }

    [JsonSerializable("ReturnToGameNoficationDayHour", null)]
    public int ReturnToGameNoficationDayHour { get; set; }

    /// <summary>
    /// The JSON key keeps its own spelling, so renaming the property does not change which key is
    /// read.
    /// </summary>
    [JsonSerializable("TournamentNoficationsInUse", null)]
    public bool TournamentNotificationsInUse { get; set; }

    [JsonSerializable("TournamentNoficationDayHour", null)]
    public int TournamentNotificationDayHour { get; set; }

    [JsonSerializable("VIPNoficationsInUse", null)]
    public bool VIPNotificationsInUse { get; set; }

    [JsonSerializable("VIPNoficationDayHour", null)]
    public int VIPNotificationDayHour { get; set; }

    [JsonSerializable("DailyQuestNoficationsInUse", null)]
    public bool DailyQuestNotificationsInUse { get; set; }

    [JsonSerializable("DailyQuestNoficationDayHour", null)]
    public int DailyQuestNotificationDayHour { get; set; }
}
