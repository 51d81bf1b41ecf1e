/// <summary>
/// Backups of the user settings. The game keeps only its configuration section
/// (Configuration.BackupConfiguration); no game file reads a value from it.
/// </summary>
public class UserSettingsBackupManager
{
    public class Configuration
    {
    }
}
