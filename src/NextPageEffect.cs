/*
 * Plays a page turn by showing a row of step objects one after another, each for an equal share of
 * overallSpeed seconds, after a page sound. All steps are hidden on Start and before and after
 * each run. OnComplete fires once at the end and is then cleared, so listeners must subscribe
 * again for a later run.
 */
using System.Collections;
using UnityEngine;

public class NextPageEffect : MonoBehaviour
{
    [SerializeField] private GameObject[] steps;
    private GameObject currentStep;
    
    [SerializeField]
    public float overallSpeed = 0.5f;

    [Instantiator.SerializeProperty]
    public float OverallSpeed
    {
        get
        {
            return overallSpeed;
        }
        set
        {
            // A speed of zero or less becomes 0.1, which keeps secondsPerStep positive.
            overallSpeed = value <= 0f ? 0.1f : value;
        }
    }

    public event System.Action OnComplete;

    private void Start()
    {
        this.Clean();
    }

    public IEnumerator AnimationLogic()
    {
        Database.Sounds.bookPageTurn.Play();
        
        this.Clean();
        // The total time is split evenly, e.g. 0.5 seconds over 5 steps gives 0.1 seconds per
        // step.
        var secondsPerStep = overallSpeed / steps.Length;
        for(int i=0;i<steps.Length;i++)
        {
            steps[i].SetActive(true);
            // Hiding the previous step keeps exactly one step visible at a time.
            if (i > 0)
            {
                steps[i - 1].SetActive(false);
            }

            yield return FiberHelper.Wait(secondsPerStep);
        }
       
        this.Clean();
        if (this.OnComplete != null)
        {
            this.OnComplete();
        }

        this.OnComplete = null;
    }

    private void Clean()
    {
        for (int i=0;i<this.steps.Length;i++)
        {
            this.steps[i].SetActive(false);
        }       
    }
}
