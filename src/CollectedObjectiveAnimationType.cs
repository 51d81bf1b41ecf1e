/// <summary>
/// Kinds of collected-objective animations flying to the score bar; each CollectedObjectiveAsset
/// names one.
/// </summary>
public enum CollectedObjectiveAnimationType
{
	FoodRed = 0,
	FoodBlue = 1,
	FoodYellow = 2,
	FoodGreen = 3,
	FoodPink = 4,
	Lasagna = 5,
	Waffle = 6
}
