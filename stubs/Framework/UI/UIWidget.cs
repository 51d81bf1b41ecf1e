// Replacement for the maker's UI toolkit: a drawn UI element with a colour, whose geometry is rebuilt when marked changed.
using UnityEngine;

public class UIWidget : UIElement
{
    Color color = Color.white;
    bool changed = true;
    MeshData geometry;

    public Color Color
    {
        get { return color; }
        set
        {
            color = value;
            MarkAsChanged();
        }
    }

    public float Alpha
    {
        get { return color.a; }
        set
        {
            Color c = color;
            c.a = value;
            Color = c;
        }
    }

    /// <summary>The geometry is rebuilt (OnFill) at the end of the frame.</summary>
    public void MarkAsChanged()
    {
        changed = true;
    }

    /// <summary>Rebuilds the geometry now.</summary>
    public void UpdateGeometry()
    {
        changed = false;
        if (geometry == null)
        {
            geometry = new MeshData();
        }
        geometry.Clear();
        OnFill(geometry);
    }

    protected virtual Material GetMaterial()
    {
        return null;
    }

    protected virtual void OnFill(MeshData data)
    {
    }

    protected virtual void OnDestroy()
    {
    }

    void LateUpdate()
    {
        if (changed)
        {
            UpdateGeometry();
        }
    }
}
