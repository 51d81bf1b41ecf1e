using UnityEngine;

/// <summary>
/// The glow under the avatar's level on the tournament map: it fades in and out while shown.
/// </summary>
public class FlashAtCurrentLevel : MonoBehaviour
{
	public UISprite flash;
	public float period = 1.5f;

	private void Update()
	{
		float t = Mathf.PingPong(Time.time * 2f / period, 1f);
		flash.Alpha = Mathf.Lerp(0.3f, 1f, t);
	}
}
