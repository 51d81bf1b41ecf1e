/*
 * Chooses music by level goal type through the game music manager, which is fetched once at
 * construction. PlayGameplayMusic sets the background track and falls back to the points track for
 * goals it does not list. PlayObjectiveMusicAndWait is a coroutine that silences the background,
 * plays the goal's fanfare and yields until the fanfare stops. Nothing in it restores background
 * music, so the caller must set a track afterwards. PlayAfterMathMusic switches to the matching
 * aftermath track.
 */
using System.Collections;
using ElraTro.Audio;
using VelviNia.Foundation;
using UnityEngine;

public class GameplayMusicController
{
    private readonly GameMusicManager gameMusicManager;

    public GameplayMusicController()
    {
        gameMusicManager = ManagerRepository.Get<GameMusicManager>();
    }

    public void PlayGameplayMusic(GoalType goalType)
    {
        switch (goalType)
        {
            case GoalType.RemoveWaffles:
                gameMusicManager.SetBackgroundMusic(Database.Sounds.GameplayMusicWaffles);
                break;
            case GoalType.FreePieces:
                gameMusicManager.SetBackgroundMusic(Database.Sounds.GameplayMusicIce);
                break;
            case GoalType.RemoveJumperMonsters:
                gameMusicManager.SetBackgroundMusic(Database.Sounds.GameplayMusicOnion);
                break;
            case GoalType.CollectDropPieces:
                gameMusicManager.SetBackgroundMusic(Database.Sounds.GameplayMusicLasagna);
                break;
            case GoalType.CollectPieces:
                gameMusicManager.SetBackgroundMusic(Database.Sounds.GameplayMusicPieces);
                break;
            // Points and any goal not listed above share the points track.
            default:
                gameMusicManager.SetBackgroundMusic(Database.Sounds.GameplayMusicPoints);
                break;
        }
    }

    public IEnumerator PlayObjectiveMusicAndWait(GoalType goalType)
    {
        // Background music is cleared first so the fanfare plays alone.
        gameMusicManager.SetBackgroundMusic(null);
        AudioSource fanfareAudioSource = null;

        switch (goalType)
        {
            case GoalType.Points:
                // Unlike PlayGameplayMusic, this switch gives Points its own case.
                fanfareAudioSource = Database.Sounds.SlideInPoints.Play();
                break;
            case GoalType.RemoveWaffles:
                fanfareAudioSource = Database.Sounds.SlideInWaffles.Play();
                break;
            case GoalType.FreePieces:
                fanfareAudioSource = Database.Sounds.SlideInIce.Play();
                break;
            case GoalType.RemoveJumperMonsters:
                fanfareAudioSource = Database.Sounds.SlideInOnion.Play();
                break;
            case GoalType.CollectDropPieces:
                fanfareAudioSource = Database.Sounds.SlideInLasagne.Play();
                break;
            case GoalType.CollectPieces:
                fanfareAudioSource = Database.Sounds.SlideInPieces.Play();
                break;
        }

        // Polls every 0.1 seconds. A goal without a fanfare case, or a null source, ends the
        // coroutine at once.
        while (fanfareAudioSource != null && fanfareAudioSource.isPlaying)
        {
            yield return FiberHelper.Wait(0.1f);
        }
    }

    public void PlayAfterMathMusic(GoalType goalType)
    {
        // There is no default case, so other goal types keep whatever music was already playing.
        switch (goalType)
        {
            case GoalType.Points:
                gameMusicManager.SetBackgroundMusic(Database.Sounds.SnacktimeMusicPoints);
                break;
            case GoalType.RemoveWaffles:
                gameMusicManager.SetBackgroundMusic(Database.Sounds.SnacktimeMusicWaffles);
                break;
            case GoalType.FreePieces:
                gameMusicManager.SetBackgroundMusic(Database.Sounds.SnacktimeMusicIce);
                break;
            case GoalType.RemoveJumperMonsters:
                gameMusicManager.SetBackgroundMusic(Database.Sounds.SnacktimeMusicOnion);
                break;
            case GoalType.CollectDropPieces:
                gameMusicManager.SetBackgroundMusic(Database.Sounds.SnacktimeMusicLasagna);
                break;
            case GoalType.CollectPieces:
                gameMusicManager.SetBackgroundMusic(Database.Sounds.SnacktimeMusicPieces);
                break;
        }
    }
}
