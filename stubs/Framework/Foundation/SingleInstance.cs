// Replacement for the maker's SingleInstance<T> base: the last constructed instance is the shared one.
public abstract class SingleInstance<T> where T : class
{
	protected static T instance;

	protected SingleInstance()
	{
		instance = this as T;
	}
}
