// Replacement for the maker's ParticleEffect: a spawned effect that plays its particle system for its lifetime.
using System.Collections;
using UnityEngine;

public class ParticleEffect : SpawnedEffect
{
	[SerializeField]
	private ParticleSystem particles;

	[SerializeField]
	private float lifetime = 1f;

	public ParticleSystem Particles
	{
		get { return particles; }
	}

	protected override IEnumerator AnimationLogic(params object[] parameters)
	{
		if (particles != null)
		{
			particles.Play();
		}
		float elapsed = 0f;
		while (elapsed < lifetime)
		{
			elapsed += Time.deltaTime;
			yield return null;
		}
		if (particles != null)
		{
			particles.Stop();
		}
	}
}
