// Replacement for the maker's UI toolkit: a text label.
public class UILabel : UIWidget
{
    [UnityEngine.SerializeField] string labelText = "";

    public string text
    {
        get { return labelText; }
        set
        {
            labelText = value ?? "";
            MarkAsChanged();
        }
    }

    public UIFontStyle fontStyle { get; set; }

    public float textHeight { get; set; }
}
