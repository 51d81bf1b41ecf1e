/*
 * A special-offer view variant whose prices and countdown come from the deprecated offer manager,
 * fetched in ViewLoad after the base view loads.
 */
using UnityEngine;

using VelviNia.Foundation;

public class SpecialOfferViewDeprecated : SpecialOfferView
{
    SpecialOfferManagerDeprecated specialOfferManagerDeprecated;

    protected override void ViewLoad (params object[] parameters)
    {
        base.ViewLoad(parameters);
        specialOfferManagerDeprecated = ManagerRepository.Get<SpecialOfferManagerDeprecated>();
    }

    protected override void ViewWillAppear()
    {
        base.ViewWillAppear();
        newPriceText.text = specialOfferManagerDeprecated.GetOfferFormatedPrice(false);
        acceptButtonText.text = L.Get("Buy");
        
        // The old-price tag is optional. When it is assigned, it shows
        // GetOfferFormatedPrice(true), while the new price uses false.
        if (oldPriceTag)
        {
            oldPriceTag.SetActive(true);
            oldPriceText.text = specialOfferManagerDeprecated.GetOfferFormatedPrice(true);
        }
        
        newPriceOnlyText.gameObject.SetActive(true);
        newPriceText.gameObject.SetActive(true);
    }

    void Update()
    {
        // Fetched here too if still null, so the per-frame countdown refresh does not depend on
        // ViewLoad having run first.
        if (specialOfferManagerDeprecated == null)
        {
            specialOfferManagerDeprecated = ManagerRepository.Get<SpecialOfferManagerDeprecated>();
        }
        countdownText.text = specialOfferManagerDeprecated.GetRemainingTimeOnSpecialOffer();    
    }
}
