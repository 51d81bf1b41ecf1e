// Stand-in for the Spine runtime (Spine.SkeletonData): the animations a skeleton has. With no exported data to read, the skeleton has each animation it is asked for.
using System.Collections.Generic;

namespace Spine
{
	public class SkeletonData
	{
		private readonly List<Animation> animations = new List<Animation>();

		/// <summary>
		/// The animations named so far (asked for or played).
		/// </summary>
		public List<Animation> Animations
		{
			get { return animations; }
		}

		/// <summary>
		/// The animation of that name, added on first request; null only for an empty name.
		/// </summary>
		public Animation FindAnimation(string animationName)
		{
			if (string.IsNullOrEmpty(animationName))
			{
				return null;
			}
			Animation animation = animations.Find(a => a.name == animationName);
			if (animation == null)
			{
				animation = new Animation(animationName, Animation.DefaultDuration);
				animations.Add(animation);
			}
			return animation;
		}
	}
}
