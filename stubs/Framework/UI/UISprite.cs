// Replacement for the maker's UI toolkit: a sprite from an atlas, named by SpriteName.
using UnityEngine;

public class UISprite : UIWidget
{
    string spriteName = "";

    public string SpriteName
    {
        get { return spriteName; }
        set
        {
            spriteName = value ?? "";
            MarkAsChanged();
        }
    }

    /// <summary>
    /// Corrects the size to the sprite's aspect. The stand-in has no atlas, so every sprite is
    /// taken as square.
    /// </summary>
    public void CorrectAspect(AspectCorrection correction)
    {
        Size = UIUtility.CorrectSizeToAspect(Size, 1f, correction);
        MarkAsChanged();
    }
}
