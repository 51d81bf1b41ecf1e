/// <summary>
/// The special continue offered after repeated losses (parameter 0: SpecialContinue or
/// SpecialResetBombs): the continue with a piece painter added. Closes with 0 to give up, 2 when
/// it was bought.
/// </summary>
public class PurchaseSpecialContinueView : PurchaseContinueView
{
    protected override int BoughtResult
    {
        get { return 2; }
    }

    protected override void ViewLoad(object[] parameters)
    {
        base.ViewLoad(parameters);
        messageLabel.text = L.Get("Get 5 extra moves and a piece painter to keep playing?");
    }
}
