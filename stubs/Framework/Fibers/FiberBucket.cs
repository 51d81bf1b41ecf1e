// Replacement for the maker's Fibers library: where a fiber is stepped from.
namespace Fibers
{
    public enum FiberBucket
    {
        /// <summary>Stepped once a frame by the frame loop (UnityEngine.EngineLoop.FrameUpdate).</summary>
        Update,
        /// <summary>Only advances when its owner calls Step.</summary>
        Manual
    }
}
