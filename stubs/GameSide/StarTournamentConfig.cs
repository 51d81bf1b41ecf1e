// Stand-in for the maker's star tournament library (VelviNia.PuzzleGames.StarTournament): its settings, from the JSON key "StarTournamentConfig".
namespace VelviNia.PuzzleGames.StarTournament
{
	public class StarTournamentConfig
	{
		[JsonSerializable("Enabled")]
		public bool Enabled { get; set; }

		/// <summary>
		/// Human number of the main level the player must have unlocked.
		/// </summary>
		[JsonSerializable("LevelRequired")]
		public int LevelRequired { get; set; }
	}
}
