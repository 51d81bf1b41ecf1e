// Stand-in for the game server's user record (CloudUser), as the server's JSON answers describe a user.
/// <summary>
/// A signed-in player as the server knows them. Only the player's own record ever exists here,
/// since sign-in never succeeds and the server has no other players.
/// </summary>
public class CloudUser
{
	[JsonSerializable("_id")]
	public string CloudId { get; set; }

	[JsonSerializable("facebookId")]
	public string FacebookId { get; set; }

	[JsonSerializable("firstName")]
	public string FirstName { get; set; }

	/// <summary>
	/// The first name cut to at most maxLength characters ("" when unknown).
	/// </summary>
	public string GetFirstName(int maxLength)
	{
		string name = FirstName ?? string.Empty;
		return name.Length > maxLength ? name.Substring(0, maxLength) : name;
	}

	public override string ToString()
	{
		return CloudId;
	}
}
