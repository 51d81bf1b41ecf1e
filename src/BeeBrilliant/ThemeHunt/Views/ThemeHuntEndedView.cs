using UnityEngine;

namespace BeeBrilliant.ThemeHunt.Views
{
    /// <summary>
    /// The theme hunt's end, shown once on the map after a hunt is over: its character plays the
    /// caught-all or the hunt-ended animation, and the asset database's text tells how many of the
    /// hunt's items were left. Parameters: [0] the number of items not found.
    /// </summary>
    public class ThemeHuntEndedView : UIView
    {
        [SerializeField] private ThemeHuntEndedAnimation endedAnimation;
        [SerializeField] private ThemeHuntAssetDatabase assets;
        [SerializeField] private UILabel messageLabel;

        protected override void ViewLoad(object[] parameters)
        {
            int itemsLeft = (int)parameters[0];
            endedAnimation.Animate(itemsLeft == 0);
            // The texts come as none, one, then many items.
            messageLabel.text = string.Format(L.Get(assets.GetAllTexts()[Mathf.Min(itemsLeft, 2)]), itemsLeft);
        }

        private void CloseClicked(UIEvent e)
        {
            Close(0);
        }
    }
}
