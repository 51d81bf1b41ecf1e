// Replacement for the PoolManager library's entry point: the named spawn pools.
public static class PoolManager
{
	public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
}
