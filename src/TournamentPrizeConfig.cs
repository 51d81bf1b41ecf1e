using System.Collections.Generic;

/// <summary>
/// One prize of a tournament tier: the items given to every placement from FromPlacement to
/// ToPlacement (1-based, both included).
/// </summary>
public class TournamentPrizeConfig
{
	[JsonSerializable("FromPlacement")]
	public int FromPlacement { get; set; }

	[JsonSerializable("ToPlacement")]
	public int ToPlacement { get; set; }

	[JsonSerializable("Items", typeof(ItemAmount))]
	public List<ItemAmount> Items { get; set; }

	public bool IncludesPlacement(int placement)
	{
		return placement >= FromPlacement && placement <= ToPlacement;
	}
}
