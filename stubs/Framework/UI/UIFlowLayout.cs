// Replacement for the maker's UI toolkit: lays its active children out in a centred row.
using UnityEngine;

public class UIFlowLayout : UIElement
{
    /// <summary>Space between children (x) and around the row (y).</summary>
    public Vector2 padding;

    /// <summary>Places the active children left to right, padding.x apart, the row centred on this object.</summary>
    public void Layout()
    {
        float total = 0f;
        int count = 0;
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                total += child.GetElementSize().x;
                count++;
            }
        }
        if (count == 0)
        {
            return;
        }
        total += padding.x * (count - 1);
        float x = -total * 0.5f;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            float w = child.GetElementSize().x;
            Vector3 p = child.localPosition;
            child.localPosition = new Vector3(x + w * 0.5f, p.y, p.z);
            x += w + padding.x;
        }
    }

    protected override void DoLayout()
    {
        Layout();
    }
}
