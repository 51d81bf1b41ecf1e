// Replacement for the maker's Bs2 UI library: a button that can wobble to draw attention.
using UnityEngine;

namespace Bs2
{
	public class Button : MonoBehaviour
	{
		/// <summary>
		/// While set, the button keeps tilting back and forth (up to WobbleDegrees).
		/// </summary>
		public bool ConstantWobble { get; set; }

		public float WobbleDegrees = 5f;

		public float WobbleSpeed = 6f;

		void Update()
		{
			float angle = ConstantWobble ? Mathf.Sin(Time.time * WobbleSpeed) * WobbleDegrees : 0f;
			transform.localRotation = Quaternion.Euler(0f, 0f, angle);
		}
	}
}
