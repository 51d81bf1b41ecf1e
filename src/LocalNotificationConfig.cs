/// <summary>
/// Read from the server config under the LocalNotificationConfig name. Each reminder kind pairs an
/// on/off flag with an hour of the day. The JSON keys keep the server config's spelling
/// ("Nofication").
/// </summary>
[Synetro.ConfigProvider("LocalNotificationConfig")]
public class LocalNotificationConfig
{
    [JsonSerializable("ReturnToGameNoficationsInUse", null)]
    public bool ReturnToGameNotificationsInUse { get; set; }

    [JsonSerializable("ReturnToGameNoficationDayHour", null)]
    public int ReturnToGameNotificationDayHour { get; set; }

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
