/*
 * One configured entry: a goal type name as text and the minimum player level for it.
 */
using Synetro;
using Synetro.UI;

public class MasteryChallengeLevelRequirements
{
    public MasteryChallengeLevelRequirements()
    {
    }

    [JsonSerializable("GoalType")]
    public string GoalType { get; set; }

    [JsonSerializable("LevelRequired")]
    public int LevelRequired { get; set; }
}
