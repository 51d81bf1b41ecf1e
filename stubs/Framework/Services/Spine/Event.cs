// Stand-in for the Spine runtime (Spine.Event): an event keyed in an animation. The stand-in's animations carry none.
namespace Spine
{
	public class Event
	{
		public Event(EventData data)
		{
			Data = data;
		}

		public EventData Data { get; private set; }
	}
}
