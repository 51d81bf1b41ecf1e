// Replacement for the maker's Fibers library: waits and serial/parallel composition of coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using UnityEngine;

public static class FiberHelper
{
    [Flags]
    public enum WaitFlag
    {
        None = 0,
        /// <summary>The wait ends early on the frame the mouse button (or a touch) goes down.</summary>
        StopOnMouseDown = 1,
        /// <summary>
        /// By default a wait starts with the time the fiber's previous wait overshot (so waits in
        /// a row keep to the clock); with this flag it waits its full time from now.
        /// </summary>
        DoNotSubtractElapsedTime = 2
    }

    /// <summary>
    /// Waits the given seconds of frame time (Time.deltaTime summed over the frames after the one
    /// it starts in). A wait of 0 or less ends at once, without using up a frame.
    /// </summary>
    public static IEnumerator Wait(float seconds, WaitFlag flags = WaitFlag.None)
    {
        return new WaitEnumerator(seconds, flags);
    }

    /// <summary>Runs the enumerators one after the other (nulls are skipped).</summary>
    public static IEnumerator RunSerial(params IEnumerator[] enumerators)
    {
        foreach (IEnumerator enumerator in enumerators)
        {
            if (enumerator != null)
            {
                yield return enumerator;
            }
        }
    }

    /// <summary>
    /// Runs the enumerators side by side, each on its own fiber stepped once per step of this one,
    /// and ends when all of them have ended. Terminating the parent terminates them.
    /// </summary>
    public static IEnumerator RunParallel(params IEnumerator[] enumerators)
    {
        return new ParallelEnumerator(enumerators);
    }

    public static IEnumerator RunParallel(IEnumerable<IEnumerator> enumerators)
    {
        return new ParallelEnumerator(new List<IEnumerator>(enumerators).ToArray());
    }

    sealed class WaitEnumerator : IEnumerator
    {
        readonly float seconds;
        readonly WaitFlag flags;
        bool started;
        float elapsed;
        Fiber owner;

        public WaitEnumerator(float seconds, WaitFlag flags)
        {
            this.seconds = seconds;
            this.flags = flags;
        }

        bool SubtractElapsed { get { return (flags & WaitFlag.DoNotSubtractElapsedTime) == 0; } }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            if (!started)
            {
                started = true;
                owner = Fiber.Current;
                if (owner != null && SubtractElapsed)
                {
                    elapsed = owner.carriedTime;
                    owner.carriedTime = 0f;
                }
            }
            else
            {
                elapsed += Time.deltaTime;
            }
            if ((flags & WaitFlag.StopOnMouseDown) != 0 && Input.GetMouseButtonDown(0))
            {
                return false;
            }
            if (elapsed + 1e-5f >= seconds)
            {
                if (owner != null && SubtractElapsed)
                {
                    owner.carriedTime = Mathf.Max(0f, elapsed - Mathf.Max(0f, seconds));
                }
                return false;
            }
            return true;
        }

        public void Reset()
        {
            started = false;
            elapsed = 0f;
        }
    }

    sealed class ParallelEnumerator : IEnumerator, IDisposable
    {
        readonly IEnumerator[] enumerators;
        List<Fiber> fibers;

        public ParallelEnumerator(IEnumerator[] enumerators)
        {
            this.enumerators = enumerators ?? new IEnumerator[0];
        }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            if (fibers == null)
            {
                fibers = new List<Fiber>();
                foreach (IEnumerator enumerator in enumerators)
                {
                    if (enumerator != null)
                    {
                        Fiber fiber = new Fiber(FiberBucket.Manual);
                        fiber.Start(enumerator);
                        fibers.Add(fiber);
                    }
                }
            }
            bool running = false;
            foreach (Fiber fiber in fibers)
            {
                if (!fiber.IsTerminated && fiber.Step())
                {
                    running = true;
                }
            }
            return running;
        }

        public void Reset()
        {
        }

        public void Dispose()
        {
            if (fibers != null)
            {
                foreach (Fiber fiber in fibers)
                {
                    fiber.Terminate();
                }
            }
        }
    }
}
