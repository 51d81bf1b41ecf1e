// Stand-in for the game server's device record: the anonymous identity of this install.
/// <summary>
/// The device the client is registered as; its id marks the player's own entries in server answers.
/// </summary>
public class CloudDevice
{
	public CloudDevice(string cloudId)
	{
		CloudId = cloudId;
	}

	public string CloudId { get; private set; }
}
