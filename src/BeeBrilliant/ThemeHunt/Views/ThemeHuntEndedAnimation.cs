/*
 * Plays a looping Spine animation when a theme hunt ends, picking one clip name if every item was
 * collected and another otherwise.
 */
using UnityEngine;

namespace BeeBrilliant.ThemeHunt.Views
{
    [RequireComponent(typeof(SkeletonAnimation))]
    public class ThemeHuntEndedAnimation : MonoBehaviour
    {
        [SerializeField] private string caughtAllAniamtion;
        [SerializeField] private string themeHunEndedAniamtion;

        public void Animate(bool isAllItemsCollected)
        {
            var skeleton = GetComponentInChildren<SkeletonAnimation>();
            var animation = isAllItemsCollected ? caughtAllAniamtion : themeHunEndedAniamtion;
            // Plays on track 0 with looping on, so the chosen clip keeps repeating.
            skeleton.PlayAnimation(0, animation, loop: true);
        }
    }
}
