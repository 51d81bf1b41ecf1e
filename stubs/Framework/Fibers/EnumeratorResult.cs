// Replacement for the maker's Fibers library: a value a coroutine hands back to its caller.
namespace Fibers
{
    public class EnumeratorResult<T>
    {
        public T value;
    }
}
