// Stand-in for the Spine runtime for Unity (Spine.Unity.SkeletonDataAsset): the exported skeleton a component plays; here it holds the animations named so far.
namespace Spine.Unity
{
	public class SkeletonDataAsset
	{
		private readonly SkeletonData skeletonData = new SkeletonData();

		public SkeletonData GetSkeletonData(bool quiet)
		{
			return skeletonData;
		}
	}
}
