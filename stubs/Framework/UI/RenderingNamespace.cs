// Replacement for the maker's UI toolkit: the Instantiator.Components.Behaviours.Rendering namespace, which src imports but calls nothing from.
namespace Instantiator.Components.Behaviours.Rendering
{
    internal static class RenderingNamespace
    {
    }
}
