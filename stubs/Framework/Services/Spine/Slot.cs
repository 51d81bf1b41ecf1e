// Stand-in for the Spine runtime (Spine.Slot): a slot of a skeleton, with its attachment and tint.
using UnityEngine;

namespace Spine
{
	public class Slot
	{
		public Slot(string name)
		{
			Name = name;
			Color = Color.white;
		}

		public string Name { get; private set; }

		/// <summary>
		/// The attachment shown in the slot, or null.
		/// </summary>
		public string AttachmentName { get; set; }

		public Color Color { get; private set; }

		public void SetColor(Color color)
		{
			Color = color;
		}
	}
}
