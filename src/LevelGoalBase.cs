/*
 * Base for goal widgets that appear either as a pre-level objective or as an in-game goal. Awake
 * hides both optional roots, and InitAsObjective or InitAsGameGoal shows the one in use. The other
 * virtual members do nothing here, so subclasses override only what they need. animFiber is shared
 * with subclasses and stopped on destroy.
 */
using UnityEngine;
using VelviNia.Validation;
using VelviNia.Foundation;
using Fibers;

public class LevelGoalBase : MonoBehaviour
{
    [SerializeField]
    [OptionalSerializedField]
    private UIElement objectiveRoot;

    [SerializeField]
    [OptionalSerializedField]
    protected UILabel objectiveAmount;

    [SerializeField]
    [OptionalSerializedField]
    protected UIElement goalRoot;

    [OptionalSerializedField]
    public GameObject animationPivot;

    protected Fiber animFiber = new Fiber();

    private void Awake()
    {
        if (this.objectiveRoot != null)
        {
            this.objectiveRoot.gameObject.SetActive(false);
        }

        if (this.goalRoot != null)
        {
            this.goalRoot.gameObject.SetActive(false);
        }   
    }

    private void OnDestroy()
    {
        this.animFiber.Terminate();
    }

    public virtual void InitAsObjective()
    {
        if (this.objectiveRoot != null)
        {
            this.objectiveRoot.gameObject.SetActive(true);
        }

        if (this.objectiveAmount != null)
        {
            // Shows the session target as a formatted number.
            this.objectiveAmount.text = L.FormatNumber(ManagerRepository.Get<LevelSession>().GoalAmount);
        }
    }

    public virtual void InitAsGameGoal(ScoreBar.ScoreBarOrientation orientation)
    {
        if (this.goalRoot)
        {
            this.goalRoot.gameObject.SetActive(true);
        }
    }

    public virtual void PlayObjectiveAnimation()
    {
    }

    public virtual void UpdateUI()
    {
    }

    public virtual void AnimateProgress(object context = null)
    {
    }
}
