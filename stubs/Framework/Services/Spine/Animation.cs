// Stand-in for the Spine runtime (Spine.Animation): an animation of a skeleton, known by name; it draws nothing and lasts its duration.
namespace Spine
{
	public class Animation
	{
		/// <summary>
		/// Length given to every animation: the stand-in has no timelines to measure.
		/// </summary>
		public const float DefaultDuration = 1f;

		public string name;

		public float duration;

		public Animation(string name, float duration)
		{
			this.name = name;
			this.duration = duration;
		}

		public string Name
		{
			get { return name; }
		}

		public float Duration
		{
			get { return duration; }
		}
	}
}
