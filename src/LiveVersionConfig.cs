/// <summary>
/// The LiveVersionConfig section of the server config, for the live version of the app. No game file reads a value from
/// it; the section is kept so the config keeps its shape.
/// </summary>
[Synetro.ConfigProvider("LiveVersionConfig")]
public class LiveVersionConfig
{
}
