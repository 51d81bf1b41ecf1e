/// <summary>
/// Delays between pieces and between honey cells when the board builds up at level start; levels
/// marked useSlowBuildupAnimations use the slow ones.
/// </summary>
[System.Serializable]
public class BoardBuildupAnimationInfo
{
    public float pieceAnimationNormal = 0.01f;
    public float pieceAnimationSlow = 0.04f;
    public float honeyAnimationNormal = 0.03f;
    public float honeyAnimationSlow = 0.08f;
}
