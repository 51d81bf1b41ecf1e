using UnityEngine;

/// <summary>
/// Stage scene of waffle (honey) levels: removed waffles fly to its own collect pivot.
/// </summary>
public class SpecialTilesTheaterScene : GameplayTheaterScene
{
    [SerializeField] private Transform collectWafflePivot;

    public override GoalType GoalType
    {
        get { return GoalType.RemoveWaffles; }
    }

    public Transform CollectWafflePivot
    {
        get { return collectWafflePivot != null ? collectWafflePivot : transform; }
    }
}
