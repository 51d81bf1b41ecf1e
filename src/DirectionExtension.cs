using UnityEngine;

/// <summary>
/// Angles and folding of hex directions. Angles are clockwise from Up in degrees.
/// </summary>
public static class DirectionExtension
{
	public static float AngleDegrees(this Direction dir)
	{
		if (dir == Direction.COUNT)
		{
			return 0f;
		}
		return (int)dir * 60f;
	}

	public static Direction Opposite(this Direction dir)
	{
		if (dir == Direction.COUNT)
		{
			return dir;
		}
		return (Direction)(((int)dir + 3) % (int)Direction.COUNT);
	}

	/// <summary>
	/// Folds the three downward directions onto their upward opposites, so a line through a cell
	/// is always named by an upward direction.
	/// </summary>
	public static Direction EnsureUpright(this Direction dir)
	{
		if (dir == Direction.Down || dir == Direction.DownLeft || dir == Direction.DownRight)
		{
			return dir.Opposite();
		}
		return dir;
	}

	/// <summary>
	/// The direction nearest to a vector (x right, y up); the zero vector gives Up.
	/// </summary>
	public static Direction ApproximateFromDirVector(Vector2 v)
	{
		if (v.x == 0f && v.y == 0f)
		{
			return Direction.Up;
		}
		float angle = Mathf.Atan2(v.x, v.y) * Mathf.Rad2Deg;
		if (angle < 0f)
		{
			angle += 360f;
		}
		int index = Mathf.RoundToInt(angle / 60f) % (int)Direction.COUNT;
		return (Direction)index;
	}

	/// <summary>
	/// The angle of dir taken in the turn nearest to referenceAngle, so easing from the reference
	/// to the result never turns the long way round (e.g. Up seen from 300 gives 360).
	/// </summary>
	public static float AngleDegreesFromRotation(Direction dir, float referenceAngle)
	{
		float angle = dir.AngleDegrees();
		while (angle - referenceAngle > 180f)
		{
			angle -= 360f;
		}
		while (referenceAngle - angle > 180f)
		{
			angle += 360f;
		}
		return angle;
	}
}
