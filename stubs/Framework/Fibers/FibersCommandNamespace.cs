// Replacement for the maker's Fibers library: the FibersCommand namespace, which src imports but calls nothing from.
namespace FibersCommand
{
    internal static class FibersCommandNamespace
    {
    }
}
