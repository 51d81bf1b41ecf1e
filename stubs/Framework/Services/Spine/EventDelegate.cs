// Stand-in for the Spine runtime: the handler of an animation's keyed events.
namespace Spine
{
	public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
}
