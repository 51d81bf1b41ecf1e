// Replacement for the maker's UI toolkit: what a button passes to the method it calls.
using UnityEngine;

public class UIEvent
{
    /// <summary>The object that was clicked (the button's GameObject).</summary>
    public GameObject sender;

    /// <summary>The button's payload, if it has one.</summary>
    public object payload;

    public UIEvent()
    {
    }

    public UIEvent(GameObject sender, object payload = null)
    {
        this.sender = sender;
        this.payload = payload;
    }
}
