using UnityEngine;

/// <summary>
/// The layout of a special-offer popup: its price texts (new, old, new alone), the accept button's
/// text and the countdown. Subclasses fill them from their offer; Accept closes with 1, Dismiss
/// with 0.
/// </summary>
public class SpecialOfferView : UIView
{
    public UILabel newPriceText;
    public UILabel newPriceOnlyText;
    public UILabel acceptButtonText;
    public UILabel countdownText;

    [VelviNia.Validation.OptionalSerializedField]
    public GameObject oldPriceTag;

    [VelviNia.Validation.OptionalSerializedField]
    public UILabel oldPriceText;

    protected void AcceptClicked(UIEvent e)
    {
        Close(1);
    }

    protected void Dismiss(UIEvent e)
    {
        Close(0);
    }
}
