/// <summary>
/// The GateConfig section of the server config, for the gates between map sections. No game file reads a value
/// from it; the section is kept so the config keeps its shape.
/// </summary>
[Synetro.ConfigProvider("GateConfig")]
public class GateConfig
{
}
