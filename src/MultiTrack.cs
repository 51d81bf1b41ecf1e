/*
 * Audio track asset: background music, up to four voice clips with their delays, and tuning values
 * for bounce and the jukebox.
 */
using UnityEngine;

#pragma warning disable 0649

public class MultiTrack : ScriptableObject
{
    public static int Version = 1;

    public string Id = string.Empty;

    public float probability = 1f;

    public AudioClip backgroundAudio;

    public float backgroundAudioDelay = 0f;

    public float bounceAmount = 0f;

    public AudioClip[] voices = new AudioClip[4];

    public float frequency = 2f;

    public float[] delays = new float[4] { 0f, 0f, 0f, 0f };

    public float jukeboxBounceX = -0.05f;
    public float jukeboxBounceY = 0.01f;

    public string AtAGlance()
    {
        int count = 0;
        // Only non-null slots are counted.
        foreach (AudioClip audioClip in voices)
        {
            if (audioClip != null)
            {
                count++;
            }
        }

        // With the default four slots, three assigned clips give "(incomplete)" and all four give
        // an empty string.
        if (count >= 4)
        {
            return string.Empty;
        }

        return "(incomplete)";
    }

    /// <summary>
    /// Only the voice slots are searched; backgroundAudio is not checked.
    /// </summary>
    public bool ReferencesClip(AudioClip clip)
    {
        foreach (AudioClip audioClip in voices)
        {
            if (audioClip == clip)
            {
                return true;
            }
        }

        return false;
    }
}
