// Replacement for the maker's Fibers library: the shared pool that runs fire-and-forget coroutines.
using System.Collections;
using Fibers;

public class FiberCtrl
{
    /// <summary>The shared pool.</summary>
    public static readonly FiberCtrl Pool = new FiberCtrl();

    /// <summary>
    /// Runs the coroutine on a new Update-bucket fiber (first step at once, then one a frame).
    /// bucket is accepted for the callers; this stand-in has one frame bucket, so both values run alike.
    /// </summary>
    public Fiber Run(IEnumerator enumerator, bool bucket = true)
    {
        return AllocateFiber(enumerator);
    }

    /// <summary>Runs the coroutine on a fiber the caller keeps and hands back with ReleaseFiber.</summary>
    public Fiber AllocateFiber(IEnumerator enumerator)
    {
        Fiber fiber = new Fiber(FiberBucket.Update);
        fiber.Start(enumerator);
        return fiber;
    }

    /// <summary>Terminates the fiber and clears the caller's reference.</summary>
    public void ReleaseFiber(ref Fiber fiber)
    {
        if (fiber != null)
        {
            fiber.Terminate();
            fiber = null;
        }
    }
}
