// Replacement for the maker's SoundDefinition (ElraTro audio; the callers name it without a namespace): a sound asset whose Play returns the engine AudioSource it plays on (the engine stand-in plays nothing).
using UnityEngine;

public class SoundDefinition : ScriptableObject
{
	public AudioClip clip;

	public float volume = 1f;

	public float pitch = 1f;

	private AudioSource source;

	public AudioSource Play()
	{
		return Play(1f, false);
	}

	/// <summary>
	/// Plays on this sound's own AudioSource object (made again if the caller destroyed it), with the
	/// pitch multiplied in. Without a clip nothing starts, so the source does not report playing.
	/// </summary>
	public AudioSource Play(float pitchMultiplier, bool loop)
	{
		if (source == null)
		{
			GameObject go = new GameObject("Sound " + name);
			source = go.AddComponent<AudioSource>();
		}
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch * pitchMultiplier;
		source.loop = loop;
		if (clip != null)
		{
			source.Play();
		}
		return source;
	}

	public void Stop()
	{
		if (source != null)
		{
			source.Stop();
		}
	}
}
