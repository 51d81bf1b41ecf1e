/// <summary>
/// Timing of a removed honey cell flying to the waffle counter; levels marked
/// useSlowCollectionAnimations use the slow duration.
/// </summary>
[System.Serializable]
public class HoneyCellCollectionAnimationInfo
{
    public float durationNormal = 0.5f;
    public float durationSlow = 1f;
    public float delayBetweenCells = 0.05f;
}
