// Stand-in for the Spine runtime (Spine.AnimationState): what plays on each track, advanced by time. A non-looping animation ends after its duration and the next queued one starts; with none queued the track is cleared.
using System.Collections.Generic;

namespace Spine
{
	public class AnimationState
	{
		private readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();
		private readonly Dictionary<int, List<TrackEntry>> queued = new Dictionary<int, List<TrackEntry>>();

		public AnimationState(AnimationStateData data)
		{
			Data = data;
		}

		/// <summary>
		/// Raised for events keyed in the animations (none are, so never).
		/// </summary>
		public event EventDelegate Event;

		public AnimationStateData Data { get; private set; }

		public TrackEntry GetCurrent(int trackIndex)
		{
			TrackEntry entry;
			return current.TryGetValue(trackIndex, out entry) ? entry : null;
		}

		/// <summary>
		/// Plays at once on the track, dropping what played and what was queued there.
		/// </summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = new TrackEntry(trackIndex, Data.skeletonData.FindAnimation(animationName), loop, 0f);
			current[trackIndex] = entry;
			Queue(trackIndex).Clear();
			return entry;
		}

		/// <summary>
		/// Queues after the track's last animation: a delay of 0 or less counts from that animation's
		/// end. On an empty track it plays at once.
		/// </summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			List<TrackEntry> queue = Queue(trackIndex);
			TrackEntry last = queue.Count > 0 ? queue[queue.Count - 1] : GetCurrent(trackIndex);
			if (last == null)
			{
				return SetAnimation(trackIndex, animationName, loop);
			}
			if (delay <= 0f)
			{
				delay += last.EndTime;
			}
			TrackEntry entry = new TrackEntry(trackIndex, Data.skeletonData.FindAnimation(animationName), loop, delay);
			queue.Add(entry);
			return entry;
		}

		public void ClearTrack(int trackIndex)
		{
			current.Remove(trackIndex);
			Queue(trackIndex).Clear();
		}

		public void ClearTracks()
		{
			current.Clear();
			queued.Clear();
		}

		/// <summary>
		/// Moves every track on by delta seconds.
		/// </summary>
		public void Update(float delta)
		{
			foreach (int trackIndex in new List<int>(current.Keys))
			{
				TrackEntry entry = current[trackIndex];
				entry.Time += delta;
				List<TrackEntry> queue = Queue(trackIndex);
				while (queue.Count > 0 && entry.Time >= queue[0].Delay)
				{
					TrackEntry next = queue[0];
					queue.RemoveAt(0);
					next.Time = entry.Time - next.Delay;
					entry = next;
					current[trackIndex] = entry;
				}
				if (queue.Count == 0 && entry.IsComplete)
				{
					current.Remove(trackIndex);
				}
			}
		}

		private List<TrackEntry> Queue(int trackIndex)
		{
			List<TrackEntry> queue;
			if (!queued.TryGetValue(trackIndex, out queue))
			{
				queue = new List<TrackEntry>();
				queued[trackIndex] = queue;
			}
			return queue;
		}
	}
}
