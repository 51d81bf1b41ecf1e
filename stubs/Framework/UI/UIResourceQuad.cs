// Replacement for the maker's UI toolkit: a quad showing a texture loaded from Resources.
public class UIResourceQuad : UIWidget
{
}
