// Replacement for the maker's UI toolkit: the layer a shown view is drawn on (its Unity layer and camera).
using UnityEngine;

public class UIViewLayer
{
    internal UIViewLayer(UIView view, int layer)
    {
        View = view;
        Layer = layer;
    }

    public UIView View { get; private set; }

    /// <summary>The Unity layer (GameObject.layer) given to the view's objects.</summary>
    public int Layer { get; private set; }

    public Camera ViewCamera { get { return UIViewManager.Instance.GetCamera(); } }
}
