/*
 * Plain data holder with five string properties describing an acquisition channel, each tagged
 * with a same-named JsonSerializable key.
 */
using UnityEngine;

public class AdjustAquisitionChannel
{

	[JsonSerializable("ID")]
	public string ID { get; set; }

	[JsonSerializable("Campaign")]
	public string Campaign { get; set; }

	[JsonSerializable("AdGroup")]
	public string AdGroup { get; set; }

	[JsonSerializable("Creative")]
	public string Creative { get; set; }

	[JsonSerializable("Label")]
	public string Label { get; set; }
}
