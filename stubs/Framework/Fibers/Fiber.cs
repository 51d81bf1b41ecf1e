// Replacement for the maker's Fibers library: a fiber runs an IEnumerator one step at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fibers
{
    /// <summary>
    /// Runs an IEnumerator step by step. One step runs the enumerator until it yields something
    /// that is not an IEnumerator or OnExit (null, a number, ...): that ends the step, and the next
    /// step resumes it. A yielded IEnumerator runs nested inside its parent in the same step; when
    /// it ends, the parent continues in that same step. A yielded OnExit registers an action run
    /// when the enumerator that yielded it ends or the fiber is terminated. A yielded
    /// UnityEngine.WaitForSeconds waits like FiberHelper.Wait.
    /// Update-bucket fibers take their first step at once inside Start and then one step a frame
    /// from UnityEngine.EngineLoop.FrameUpdate (never twice in one frame). Manual fibers are only
    /// advanced by Step. An exception thrown by the enumerator is logged and ends the fiber.
    /// </summary>
    public class Fiber
    {
        /// <summary>Yielded by a coroutine: the action runs when that coroutine ends or the fiber is terminated.</summary>
        public sealed class OnExit
        {
            internal readonly Action action;

            public OnExit(Action action)
            {
                this.action = action;
            }
        }

        /// <summary>Yielded by a coroutine: waits the given seconds of frame time, like FiberHelper.Wait.</summary>
        public sealed class Wait : IEnumerator
        {
            readonly IEnumerator wait;

            public Wait(float seconds)
            {
                wait = FiberHelper.Wait(seconds);
            }

            public object Current { get { return null; } }
            public bool MoveNext() { return wait.MoveNext(); }
            public void Reset() { }
        }

        sealed class Frame
        {
            public IEnumerator enumerator;
            public List<Action> exits;
        }

        const int MaxMovesPerStep = 100000;

        static readonly List<Fiber> scheduled = new List<Fiber>();
        static int lastSeenFrame;

        readonly List<Frame> stack = new List<Frame>();
        readonly FiberBucket bucket;
        bool inSchedule;
        bool stepping;
        int generation;
        int lastStepFrame = int.MinValue;

        /// <summary>Time a finished Wait overshot, subtracted from this fiber's next Wait.</summary>
        internal float carriedTime;

        /// <summary>The fiber whose step is running now (null outside fibers).</summary>
        internal static Fiber Current { get; private set; }

        public Fiber() : this(FiberBucket.Update)
        {
        }

        public Fiber(FiberBucket bucket)
        {
            this.bucket = bucket;
        }

        /// <summary>Creates an Update-bucket fiber and starts it at once.</summary>
        public Fiber(IEnumerator enumerator) : this(enumerator, FiberBucket.Update)
        {
        }

        public Fiber(IEnumerator enumerator, FiberBucket bucket) : this(bucket)
        {
            Start(enumerator);
        }

        public bool IsTerminated { get { return stack.Count == 0; } }

        /// <summary>
        /// Terminates what runs now (its OnExit actions run) and starts the enumerator. An
        /// Update-bucket fiber takes its first step at once (unless Start is called from inside this
        /// fiber's own step: then the first step is at the next frame).
        /// </summary>
        public void Start(IEnumerator enumerator)
        {
            CheckEngineReset();
            Terminate();
            if (enumerator == null)
            {
                return;
            }
            stack.Add(new Frame { enumerator = enumerator });
            carriedTime = 0f;
            if (bucket == FiberBucket.Update)
            {
                Schedule(this);
                if (!stepping)
                {
                    lastStepFrame = Time.frameCount;
                    Step();
                }
            }
        }

        /// <summary>Runs one step. Returns false once the fiber has nothing left to run.</summary>
        public bool Step()
        {
            if (stack.Count == 0 || stepping)
            {
                return stack.Count > 0;
            }
            Fiber previous = Current;
            Current = this;
            stepping = true;
            int gen = generation;
            try
            {
                int moves = 0;
                while (stack.Count > 0 && gen == generation && moves++ < MaxMovesPerStep)
                {
                    Frame top = stack[stack.Count - 1];
                    bool moved;
                    try
                    {
                        moved = top.enumerator.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Fiber: exception in coroutine, fiber terminated: " + e);
                        if (gen == generation)
                        {
                            stepping = false;
                            Terminate();
                        }
                        break;
                    }
                    if (gen != generation)
                    {
                        // Terminated or restarted from inside its own step.
                        break;
                    }
                    if (!moved)
                    {
                        stack.RemoveAt(stack.Count - 1);
                        RunExits(top);
                        continue;
                    }
                    object yielded = top.enumerator.Current;
                    OnExit onExit = yielded as OnExit;
                    if (onExit != null)
                    {
                        if (top.exits == null)
                        {
                            top.exits = new List<Action>();
                        }
                        top.exits.Add(onExit.action);
                        continue;
                    }
                    WaitForSeconds waitForSeconds = yielded as WaitForSeconds;
                    if (waitForSeconds != null)
                    {
                        // The engine's wait, yielded inside a fiber, waits that long too.
                        stack.Add(new Frame { enumerator = FiberHelper.Wait(SecondsOf(waitForSeconds)) });
                        continue;
                    }
                    IEnumerator nested = yielded as IEnumerator;
                    if (nested != null)
                    {
                        stack.Add(new Frame { enumerator = nested });
                        continue;
                    }
                    break;
                }
            }
            finally
            {
                stepping = false;
                Current = previous;
            }
            if (stack.Count == 0)
            {
                Unschedule(this);
            }
            return stack.Count > 0;
        }

        /// <summary>Stops the fiber: its enumerators are disposed and their OnExit actions run, innermost first.</summary>
        public void Terminate()
        {
            generation++;
            Unschedule(this);
            if (stack.Count == 0)
            {
                return;
            }
            Frame[] frames = stack.ToArray();
            stack.Clear();
            for (int i = frames.Length - 1; i >= 0; i--)
            {
                // The innermost enumerator may be the one running now; it is not disposed from
                // inside its own MoveNext.
                if (!(stepping && i == frames.Length - 1))
                {
                    IDisposable disposable = frames[i].enumerator as IDisposable;
                    if (disposable != null)
                    {
                        try
                        {
                            disposable.Dispose();
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Fiber: exception while disposing a coroutine: " + e);
                        }
                    }
                }
                RunExits(frames[i]);
            }
        }

        /// <summary>
        /// After UnityEngine.EngineLoop.Reset (the frame count went back) the fibers of the old run
        /// are dropped without running their OnExit actions, whose objects are gone.
        /// </summary>
        static void CheckEngineReset()
        {
            int now = Time.frameCount;
            if (now < lastSeenFrame)
            {
                foreach (Fiber fiber in scheduled)
                {
                    fiber.inSchedule = false;
                    fiber.stack.Clear();
                    fiber.generation++;
                }
                scheduled.Clear();
            }
            lastSeenFrame = now;
        }

        static System.Reflection.MemberInfo waitSecondsMember;

        /// <summary>The length of an engine WaitForSeconds (Unity keeps it private: read by reflection; 0 if not found).</summary>
        static float SecondsOf(WaitForSeconds wait)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            if (waitSecondsMember == null)
            {
                waitSecondsMember = (System.Reflection.MemberInfo)typeof(WaitForSeconds).GetProperty("Seconds", flags)
                    ?? typeof(WaitForSeconds).GetField("m_Seconds", flags);
            }
            System.Reflection.PropertyInfo property = waitSecondsMember as System.Reflection.PropertyInfo;
            System.Reflection.FieldInfo field = waitSecondsMember as System.Reflection.FieldInfo;
            object value = property != null ? property.GetValue(wait) : field != null ? field.GetValue(wait) : null;
            return value is float ? (float)value : 0f;
        }

        static void RunExits(Frame frame)
        {
            if (frame.exits == null)
            {
                return;
            }
            List<Action> exits = frame.exits;
            frame.exits = null;
            for (int i = exits.Count - 1; i >= 0; i--)
            {
                try
                {
                    if (exits[i] != null)
                    {
                        exits[i]();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Fiber: exception in OnExit: " + e);
                }
            }
        }

        static void Schedule(Fiber fiber)
        {
            if (!fiber.inSchedule)
            {
                fiber.inSchedule = true;
                scheduled.Add(fiber);
            }
            // Re-subscribing keeps the hook alive if the engine's event was cleared.
            EngineLoop.FrameUpdate -= OnFrameUpdate;
            EngineLoop.FrameUpdate += OnFrameUpdate;
        }

        static void Unschedule(Fiber fiber)
        {
            if (fiber.inSchedule)
            {
                fiber.inSchedule = false;
                scheduled.Remove(fiber);
            }
        }

        static void OnFrameUpdate()
        {
            CheckEngineReset();
            int frame = Time.frameCount;
            foreach (Fiber fiber in scheduled.ToArray())
            {
                if (fiber.inSchedule && fiber.lastStepFrame != frame)
                {
                    fiber.lastStepFrame = frame;
                    fiber.Step();
                }
            }
        }
    }
}
