// Replacement for the maker's UI toolkit: helpers that find the UI element of an object.
using UnityEngine;

public static class UIElementExtensions
{
    /// <summary>The object's UIElement; one is added if the object has none (every UI object carries one).</summary>
    public static UIElement GetElement(this Component component)
    {
        return component == null ? null : component.gameObject.GetElement();
    }

    public static UIElement GetElement(this GameObject gameObject)
    {
        if (gameObject == null)
        {
            return null;
        }
        UIElement element = gameObject.GetComponent<UIElement>();
        return element != null ? element : gameObject.AddComponent<UIElement>();
    }

    public static Vector2 GetElementSize(this Component component)
    {
        UIElement element = component.GetElement();
        return element != null ? element.Size : Vector2.zero;
    }

    public static Vector2 GetElementSize(this GameObject gameObject)
    {
        UIElement element = gameObject.GetElement();
        return element != null ? element.Size : Vector2.zero;
    }
}
