// Replacement for the maker's UI toolkit: portrait or landscape layout (UIViewManager.CurrentOrientation).
public enum LayoutOrientation
{
    Portrait,
    Landscape
}
