// Replacement for the maker's UI toolkit: a quad showing a texture (portraits, backgrounds).
using UnityEngine;

public class UITextureQuad : UIWidget
{
    public Texture Texture { get; private set; }

    public void SetTexture(Texture texture)
    {
        Texture = texture;
        MarkAsChanged();
    }
}
