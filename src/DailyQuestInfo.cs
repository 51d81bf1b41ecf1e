/*
 * Describes one day of the daily quest ladder: the coins, booster and ticket it rewards and how
 * its dot is drawn.
 */
using UnityEngine;

public class DailyQuestInfo
{
	[JsonSerializable("Coins")]
	public int Coins {get;set;}
	[JsonSerializable("Booster")]
	public StartBoosterType Booster {get;set;}
	[JsonSerializable("Ticket")]
	public TournamentRank Ticket {get;set;}
	[JsonSerializable("VisualType")]
	public DailyQuestDotViewType VisualType {get;set;}
}
