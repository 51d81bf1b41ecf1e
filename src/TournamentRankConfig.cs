/*
 * Holds a rank's prize list, deserialized from its "Prizes" key.
 */
using System.Collections.Generic;

public class TournamentRankConfig 
{
	[JsonSerializable("Prizes", typeof(TournamentPrizeConfig))]
	public List<TournamentPrizeConfig> Prizes { get; set; }
}
