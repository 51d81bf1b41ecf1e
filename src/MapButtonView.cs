/*
 * Provides the map exit button, which transitions to MapView, and the life bar, which opens
 * GetMoreLivesView when lives are above zero and NoMoreLivesView otherwise.
 */
using VelviNia.Foundation;
using UnityEngine;

public class MapButtonView : UIView
{
    [SerializeField] protected UILabel timeLeftLabel;
    [SerializeField] protected LifeButton lifeButton;

    public LifeButton LifeButton
    {
        get { return lifeButton; }
    }

    protected void ExitButtonClicked(UIEvent e)
    {
        TransitionAnimation.TransitionToView<MapView>();
    }

    protected void LifeBarClicked(UIEvent e)
    {
        if (ManagerRepository.Get<UserSettingsManager>().Lives > 0)
        {
            UIViewManager.Instance.ShowView<GetMoreLivesView>();
        }
        else
        {
            UIViewManager.Instance.ShowView<NoMoreLivesView>();
        }
    }
}
