/*
 * Each frame while this object is active, shows the ad-free pack's remaining time from
 * AdFreePeriodEndManager in the timer label.
 */
using VelviNia.Foundation;
using UnityEngine;
using VelviNia.Consent;
using UI;

public class AdFreePackButton : MonoBehaviour
{
    [SerializeField] private UILabel timerLabel;

    void Update()
    {
        if (gameObject.activeSelf)
        {
            timerLabel.text = ManagerRepository.Get<AdFreePeriodEndManager>().GetRemainingTimeOnAdFreePeriodEndPack();
        }
    }
}
