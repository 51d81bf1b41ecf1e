/// <summary>
/// Shown on the map after a gate's quest level while the gate is still closed: tells the player to
/// play the gate's quests to open the next levels.
/// </summary>
public class PlayQuestsInfoView : UIView
{
    public UILabel descriptionLabel;

    protected override void ViewLoad(object[] parameters)
    {
        descriptionLabel.text = L.Get("Play the gate's quests to unlock the next levels!");
    }

    void OkClicked(UIEvent e)
    {
        Close(0);
    }

    void CloseClicked(UIEvent e)
    {
        Close(0);
    }
}
