// Replacement for the PoolManager library's pool table: creates and finds spawn pools by name.
using System.Collections.Generic;
using UnityEngine;

public class SpawnPoolsDict
{
	private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

	/// <summary>
	/// Adds a SpawnPool of that name to the owner object (replacing a pool of the same name).
	/// </summary>
	public SpawnPool Create(string poolName, GameObject owner)
	{
		SpawnPool pool = owner.AddComponent<SpawnPool>();
		pool.poolName = poolName;
		pools[poolName] = pool;
		return pool;
	}

	public SpawnPool this[string poolName]
	{
		get
		{
			SpawnPool pool;
			return pools.TryGetValue(poolName, out pool) && pool != null ? pool : null;
		}
	}

	internal void Remove(SpawnPool pool)
	{
		SpawnPool registered;
		if (pools.TryGetValue(pool.poolName, out registered) && ReferenceEquals(registered, pool))
		{
			pools.Remove(pool.poolName);
		}
	}
}
