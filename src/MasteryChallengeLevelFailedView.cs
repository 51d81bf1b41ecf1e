/*
 * Level-failed view for the challenge. Loading it requests a scene-transition interstitial, and
 * appearing switches to menu music. It closes with the Dismiss or Replay action of
 * LevelFailedView.LevelResultAction.
 */
using ElraTro;
using ElraTro.Audio;
using Synetro;
using VelviNia.Foundation;

public class MasteryChallengeLevelFailedView : UIView {

    protected override void ViewLoad(object[] parameters) {
        ManagerRepository.Get<AdManager>().RequestSceneTransitionInterstitial();
    }

    protected override void ViewWillAppear() {
        ManagerRepository.Get<GameMusicManager>().SetBackgroundMusic(Database.Sounds.MenuMusic);
    }

    void DismissClicked(UIEvent e) {
        Close(LevelFailedView.LevelResultAction.Dismiss);
    }

    void RetryButtonClicked(UIEvent e) {
        Close(LevelFailedView.LevelResultAction.Replay);
    }
}
