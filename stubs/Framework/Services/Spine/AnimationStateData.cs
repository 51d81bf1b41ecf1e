// Stand-in for the Spine runtime (Spine.AnimationStateData): the skeleton data an animation state plays from.
namespace Spine
{
	public class AnimationStateData
	{
		public SkeletonData skeletonData;

		public AnimationStateData(SkeletonData skeletonData)
		{
			this.skeletonData = skeletonData;
		}
	}
}
