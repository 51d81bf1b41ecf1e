/// <summary>
/// The OffersConfig section of the server config, for the shop offers. No game file reads a value
/// from it; the section is kept so the config keeps its shape.
/// </summary>
[Synetro.ConfigProvider("OffersConfig")]
public class OffersConfig
{
}
