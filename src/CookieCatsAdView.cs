/*
 * Shows a cross-promotion popup. The description appears only when the user has no lives left, and
 * the button label follows an optional bool passed as the first load parameter. Loading starts a
 * fiber for the cat animation, and that fiber is terminated when the view is about to disappear.
 */
using VelviNia.Foundation;
using System.Collections;

public class CookieCatsAdView : CrossPromotionView
{
    public UILabel description;

    public UILabel buttonText;

    public SkeletonAnimation greenCatAnimation;

    Fibers.Fiber animFiber = new Fibers.Fiber();

    protected override void ViewLoad(object[] parameters)
    {
        bool hasLives = false;
        if (parameters.Length > 0)
        {
            // An empty parameter array keeps hasLives false, which gives the free-play label.
            hasLives = (bool)parameters[0];
        }

        description.text = (ManagerRepository.Get<UserSettingsManager>().Lives <= 0) ? L.Get("Out of lives? Grab a Cookie instead!") : string.Empty;
        if(hasLives){
            buttonText.text = L.Get("Play!");
        }else{
            buttonText.text = L.Get("Play for Free!");
        }
        this.animFiber.Start(this.PlayAnimation());
    }


    protected override void ViewWillDisappear()
    {
        this.animFiber.Terminate();
    }

    IEnumerator PlayAnimation()
    {
        greenCatAnimation.PlayAnimation(0, "Idle_bowl_full", false, false);

        yield return FiberHelper.Wait(1);

        greenCatAnimation.PlayAnimation(0, "Eating", false, false);
       

        // Queued to follow Eating, after which the empty-bowl idle loops.
        greenCatAnimation.state.AddAnimation(0, "Bored2", false, 0);
        greenCatAnimation.state.AddAnimation(0, "Idle_bowl_empty", true, 0);
    }

    void Dismiss(UIEvent e)
    {
        this.Close(0);
    }

    void VisitStore(UIEvent e)
    {
        // Close code 1 separates this from Dismiss, which closes with 0.
        this.Close(1);
    }

}
