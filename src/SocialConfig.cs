/// <summary>
/// The SocialConfig section of the server config, for the social (Facebook) features. No game file reads a value
/// from it; the section is kept so the config keeps its shape.
/// </summary>
[Synetro.ConfigProvider("SocialConfig")]
public class SocialConfig
{
}
