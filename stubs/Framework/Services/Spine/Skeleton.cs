// Stand-in for the Spine runtime (Spine.Skeleton): the skin and the slots' attachments set on a skeleton, kept and drawn nowhere.
using System.Collections.Generic;

namespace Spine
{
	public class Skeleton
	{
		private readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();

		public Skeleton(SkeletonData data)
		{
			Data = data;
		}

		public SkeletonData Data { get; private set; }

		/// <summary>
		/// The skin last set, or null.
		/// </summary>
		public string Skin { get; private set; }

		public void SetSkin(string skinName)
		{
			Skin = skinName;
		}

		public void SetToSetupPose()
		{
			foreach (Slot slot in slots.Values)
			{
				slot.SetColor(UnityEngine.Color.white);
			}
		}

		/// <summary>
		/// The slot of that name, once an attachment has been set in it; null for a slot not known.
		/// </summary>
		public Slot FindSlot(string slotName)
		{
			Slot slot;
			return slotName != null && slots.TryGetValue(slotName, out slot) ? slot : null;
		}

		public void SetAttachment(string slotName, string attachmentName)
		{
			Slot slot = FindSlot(slotName);
			if (slot == null)
			{
				slot = new Slot(slotName);
				slots[slotName] = slot;
			}
			slot.AttachmentName = attachmentName;
		}
	}
}
