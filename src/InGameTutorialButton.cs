/*
 * Init hides the button's game object, so the button starts out of view.
 */
using Synetro.Gates;
using Synetro.UI;
using UnityEngine;

public class InGameTutorialButton : MonoBehaviour
{
    public void Init()
    {
        gameObject.SetActive(false);
    }

    private void OnClicked(UIEvent e)
    {
    }
}
