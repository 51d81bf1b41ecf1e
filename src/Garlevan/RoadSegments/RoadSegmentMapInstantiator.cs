/*
 * A MapInstantiator subclass for road segments that adds no members.
 */
namespace Garlevan.RoadSegments
{
    public class RoadSegmentMapInstantiator : MapInstantiator
    {

    }
}
