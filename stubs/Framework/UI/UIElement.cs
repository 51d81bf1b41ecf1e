// Replacement for the maker's UI toolkit: the base of every UI object, a rectangle of a given size.
using UnityEngine;

public class UIElement : MonoBehaviour
{
    Vector2 size;

    /// <summary>Width and height in UI units (one unit is one screen pixel under the UI camera).</summary>
    public Vector2 Size
    {
        get { return size; }
        set { size = value; }
    }

    /// <summary>Sets the size, then lays the element's content out again.</summary>
    public void SetSizeAndDoLayout(Vector2 newSize)
    {
        Size = newSize;
        DoLayout();
    }

    protected virtual void DoLayout()
    {
    }
}
