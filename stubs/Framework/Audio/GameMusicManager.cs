// Replacement for the maker's ElraTro.Audio GameMusicManager: keeps the background music that is set and loops it on its sound's source.
namespace ElraTro.Audio
{
	public class GameMusicManager
	{
		public SoundDefinition CurrentMusic { get; private set; }

		/// <summary>
		/// Switches the looping background music; null stops it. Setting the music already playing keeps it going.
		/// </summary>
		public void SetBackgroundMusic(SoundDefinition music)
		{
			if (music == CurrentMusic && music != null)
			{
				return;
			}
			if (CurrentMusic != null)
			{
				CurrentMusic.Stop();
			}
			CurrentMusic = music;
			if (music != null)
			{
				music.Play(1f, true);
			}
		}
	}
}
