// Replacement for the maker's SpawnedEffect: a pooled effect that runs its AnimationLogic as a fiber when spawned and goes back to its pool when done.
using System.Collections;
using Fibers;
using UnityEngine;
using VelviNia.Foundation.Effects;

public abstract class SpawnedEffect : MonoBehaviour
{
	private Fiber fiber;
	private bool running;

	/// <summary>
	/// The pool's name for this effect; null when it was not made by EffectPool.
	/// </summary>
	public string PrefabName { get; internal set; }

	/// <summary>
	/// Starts the animation with the spawn parameters; a running one is stopped first.
	/// </summary>
	public void Spawn(params object[] parameters)
	{
		StopFiber();
		running = true;
		fiber = new Fiber();
		fiber.Start(Run(parameters));
	}

	/// <summary>
	/// Waits (in a fiber) until the animation has finished.
	/// </summary>
	public IEnumerator WaitUntilFinished()
	{
		while (running)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Stops the animation and hands the effect back to its pool (destroys it when it has none).
	/// </summary>
	public void Despawn()
	{
		StopFiber();
		running = false;
		if (PrefabName != null)
		{
			EffectPool.Instance.Return(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	protected virtual IEnumerator AnimationLogic(params object[] parameters)
	{
		yield break;
	}

	private IEnumerator Run(object[] parameters)
	{
		yield return AnimationLogic(parameters);
		fiber = null;
		Despawn();
	}

	private void StopFiber()
	{
		if (fiber != null)
		{
			Fiber stopping = fiber;
			fiber = null;
			stopping.Terminate();
		}
	}

	protected virtual void OnDestroy()
	{
		StopFiber();
		running = false;
	}
}
