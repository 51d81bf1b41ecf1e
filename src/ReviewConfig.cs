/// <summary>
/// The ReviewConfig section of the server config, for the rate-us prompt. No game file reads a value
/// from it; the section is kept so the config keeps its shape.
/// </summary>
[Synetro.ConfigProvider("ReviewConfig")]
public class ReviewConfig
{
}
