/*
 * Shows a level-ended screen: the first load parameter supplies the title text, menu music starts
 * on appearing, and the retry button closes the view with true.
 */
using UnityEngine;
using VelviNia.Foundation;
using ElraTro.Audio;

public class TestLevelEndedView : UIView
{
    public UILabel levelLabel;

    private GameFlow.LevelFlowParameters data;

    protected override void ViewLoad(object[] parameters)
    {
        data = (GameFlow.LevelFlowParameters)parameters[0];
    }

    protected override void ViewWillAppear()
    {
        ManagerRepository.Get<GameMusicManager>().SetBackgroundMusic(Database.Sounds.MenuMusic);
        levelLabel.text = data.titleText;
    }

    private void RetryButtonClicked(UIEvent e)
    {
        Close(true);
    }
}
