// Replacement for the maker's UI toolkit: the UI and Synetro.UI namespaces, which src imports but calls nothing from.
namespace UI
{
    internal static class UINamespace
    {
    }
}

namespace Synetro.UI
{
    internal static class SynetroUINamespace
    {
    }
}
