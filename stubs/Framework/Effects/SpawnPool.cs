// Replacement for the PoolManager library's SpawnPool: instances of prefabs, kept under the pool and reused after Despawn.
using System.Collections.Generic;
using UnityEngine;

public class SpawnPool : MonoBehaviour
{
	public string poolName = string.Empty;

	private readonly Dictionary<Transform, Transform> prefabOfInstance = new Dictionary<Transform, Transform>();
	private readonly Dictionary<Transform, Stack<Transform>> despawned = new Dictionary<Transform, Stack<Transform>>();

	/// <summary>
	/// A despawned instance of the prefab (else a new copy) under the pool, active.
	/// </summary>
	public Transform Spawn(Transform prefab)
	{
		Transform instance = null;
		Stack<Transform> free;
		if (despawned.TryGetValue(prefab, out free))
		{
			while (free.Count > 0 && instance == null)
			{
				instance = free.Pop();
			}
		}
		if (instance == null)
		{
			instance = Instantiate(prefab, transform);
			instance.name = prefab.name;
			prefabOfInstance[instance] = prefab;
		}
		instance.gameObject.SetActive(true);
		instance.gameObject.BroadcastMessage("OnSpawned", null, SendMessageOptions.DontRequireReceiver);
		return instance;
	}

	/// <summary>
	/// Deactivates the instance and puts it back under the pool for reuse; an object this pool did not
	/// spawn is destroyed.
	/// </summary>
	public void Despawn(Transform instance)
	{
		Transform prefab;
		if (instance == null || !prefabOfInstance.TryGetValue(instance, out prefab))
		{
			if (instance != null)
			{
				Destroy(instance.gameObject);
			}
			return;
		}
		instance.gameObject.BroadcastMessage("OnDespawned", null, SendMessageOptions.DontRequireReceiver);
		instance.gameObject.SetActive(false);
		instance.SetParent(transform, false);
		Stack<Transform> free;
		if (!despawned.TryGetValue(prefab, out free))
		{
			free = new Stack<Transform>();
			despawned[prefab] = free;
		}
		if (!free.Contains(instance))
		{
			free.Push(instance);
		}
	}
}
