using UnityEngine;

using Fibers;

// A tournament has been completed. Prompts the user to replay some previous levels
public class TournamentCompletedView : UIView
{
    [SerializeField]
    private UILabel title;

    [SerializeField]
    private UILabel description;

	protected override void ViewLoad(object[] parameters)
	{
	    base.ViewLoad(parameters);

	    // Both texts are set once at load and localized through L.Get.
	    title.text = L.Get("Want to improve your rank?");
        description.text = L.Get("Replay tournament levels to better your score!");
	}

	private void DismissClicked (UIEvent e)
    {
		Close(0);
	}
}    
