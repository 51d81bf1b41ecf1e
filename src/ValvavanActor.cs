using UnityEngine;

/// <summary>
/// Valvavan, the character who stands by every level: the goal's own figure of him is used when
/// the goals database has one, and he reacts to the objective banner, collected pieces and the
/// first-level basket.
/// </summary>
public class ValvavanActor : TheaterActor
{
    [SerializeField] private Transform spinePivot;

    public bool IsChainAnimationAllowed { get; set; }

    /// <summary>
    /// Uses the goal type's figure from the goals database when there is one, else the current one.
    /// </summary>
    public void SetValvavanSpine(GoalType goalType)
    {
        IsChainAnimationAllowed = true;
        GoalsDatabase goals = Database.GoalsDatabase;
        int index = (int)goalType;
        if (goals == null || goals.valvavanForGoals == null || index >= goals.valvavanForGoals.Count || goals.valvavanForGoals[index] == null)
        {
            return;
        }
        GameObject figure = Instantiate(goals.valvavanForGoals[index]);
        figure.transform.SetParent(spinePivot != null ? spinePivot : transform, false);
        figure.SetActive(true);
        figure.SetLayerRecursively(gameObject.layer);
        SkeletonAnimation skeleton = figure.GetComponentInChildren<SkeletonAnimation>();
        if (skeleton != null)
        {
            spine = skeleton;
        }
        PlayIdle();
    }

    public void PlayBannerIntro(GoalType goalType)
    {
        PlayAnimation("banner_in");
    }

    public void PlayBannerOut(GoalType goalType)
    {
        PlayAnimation("banner_out");
    }

    public void PlayOpenBasket()
    {
        PlayAnimation("basket_open");
    }

    public override void PlayDraggedChain(int piecesOnChain)
    {
        if (IsChainAnimationAllowed)
        {
            base.PlayDraggedChain(piecesOnChain);
        }
    }

    public void PlayLasagna()
    {
        PlayAnimation("lasagna");
    }
}
