// Stand-in for the Spine runtime (Spine.TrackEntry): one animation playing (or queued) on a track, with its time.
namespace Spine
{
	public class TrackEntry
	{
		public Animation animation;

		public TrackEntry(int trackIndex, Animation animation, bool loop, float delay)
		{
			this.animation = animation;
			Loop = loop;
			Delay = delay;
		}

		public Animation Animation
		{
			get { return animation; }
		}

		public bool Loop { get; set; }

		/// <summary>
		/// For a queued entry: the time of the entry before it at which this one starts.
		/// </summary>
		public float Delay { get; private set; }

		/// <summary>
		/// Seconds played.
		/// </summary>
		public float Time { get; set; }

		public float EndTime
		{
			get { return animation != null ? animation.duration : 0f; }
		}

		/// <summary>
		/// True once a non-looping animation has played to its end.
		/// </summary>
		public bool IsComplete
		{
			get { return !Loop && Time >= EndTime; }
		}
	}
}
