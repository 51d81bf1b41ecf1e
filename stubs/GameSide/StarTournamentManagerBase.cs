// Stand-in for the maker's star tournament library (VelviNia.PuzzleGames.StarTournament): the entry and present result the game's server responses read.
namespace VelviNia.PuzzleGames.StarTournament
{
	/// <summary>
	/// Base of a star tournament manager: players compete on the stars they win while it runs. The
	/// game's server answers (BBCloud.StarToutnamentResponse) are read into its nested types.
	/// </summary>
	public abstract class StarTournamentManagerBase
	{
		/// <summary>
		/// What the server answered when the end result was presented.
		/// </summary>
		public enum PresentResult
		{
			Failed = 0,
			Presented = 1,
			AlreadyPresented = 2
		}

		/// <summary>
		/// One player's place in a star tournament.
		/// </summary>
		public class Entry
		{
			[JsonSerializable("userId")]
			public string UserId { get; set; }

			[JsonSerializable("deviceId")]
			public string DeviceId { get; set; }

			[JsonSerializable("stars")]
			public int Stars { get; set; }
		}
	}
}
