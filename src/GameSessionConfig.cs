/// <summary>
/// The GameSessionConfig section of the server config, for game sessions (when a return to the game counts as a new session). No game file reads a value from
/// it; the section is kept so the config keeps its shape.
/// </summary>
[Synetro.ConfigProvider("GameSessionConfig")]
public class GameSessionConfig
{
}
