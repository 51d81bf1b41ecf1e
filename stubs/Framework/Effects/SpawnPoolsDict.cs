// Replacement for the PoolManager library's pool table: creates spawn pools by name.
using UnityEngine;

public class SpawnPoolsDict
{
	/// <summary>
	/// Adds a SpawnPool of that name to the owner object.
	/// </summary>
	public SpawnPool Create(string poolName, GameObject owner)
	{
		SpawnPool pool = owner.AddComponent<SpawnPool>();
		pool.poolName = poolName;
		return pool;
	}
}
