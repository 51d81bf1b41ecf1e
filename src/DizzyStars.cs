using UnityEngine;

/// <summary>
/// Stars circling above a dizzy creature's head; they spin while shown.
/// </summary>
public class DizzyStars : MonoBehaviour
{
	[SerializeField] private float degreesPerSecond = 180f;

	private float angle;

	public void Initialize()
	{
		angle = 0f;
		transform.localRotation = Quaternion.identity;
	}

	void Update()
	{
		angle = (angle + degreesPerSecond * Time.deltaTime) % 360f;
		transform.localRotation = Quaternion.Euler(0f, 0f, angle);
	}
}
