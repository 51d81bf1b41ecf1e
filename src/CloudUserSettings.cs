/*
 * Holds one settings record under JsonSerializable key names: an "_id" string, private and public
 * Hashtables, a user id and an integer version.
 */
using VelviNia.SynetroDB;

using System.Collections;

public class CloudUserSettings
{
	[JsonSerializable("_id")]
	public string CloudId { get; set; }

	[JsonSerializable("privateSettings")]
	public Hashtable Private { get; set; }

	[JsonSerializable("publicSettings")]
	public Hashtable Public { get; set; }

	[JsonSerializable("userId")]
	public string UserId { get; set; }

	[JsonSerializable("version")]
	public int Version { get; set; }
}
