using UnityEngine;

/// <summary>
/// Makes its object pulse in size while enabled, e.g. the daily quest dot to play next.
/// </summary>
public class ScalePulsator : MonoBehaviour
{
	public float amplitude = 0.1f;
	public float speed = 4f;

	private void Update()
	{
		float scale = 1f + amplitude * Mathf.Sin(Time.time * speed);
		transform.localScale = new Vector3(scale, scale, 1f);
	}
}
