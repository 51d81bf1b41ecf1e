// Stand-in for the Unity engine: MonoBehaviour with coroutines and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        /// <summary>True between OnEnable and OnDisable.</summary>
        internal bool m_EnabledState;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            m_Coroutines.RemoveAll(x => x.m_Done);
            m_Coroutines.Add(c);
            EngineLoop.s_Coroutines.Add(c);
            c.Step();
            return c;
        }
        public void StopAllCoroutines()
        {
            if (m_Coroutines.Count == 0) return;
            foreach (var c in m_Coroutines) c.m_Done = true;
            m_Coroutines.Clear();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    /// <summary>A running coroutine: a stack of enumerators, nested ones run inside their parent.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        int m_ReadyFrame;
        float m_ReadyTime = float.NegativeInfinity;
        Coroutine m_WaitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            m_Owner = owner;
            m_Stack.Push(root);
        }

        internal bool IsReady
        {
            get
            {
                if (m_Done) return false;
                if (m_WaitFor != null) return m_WaitFor.m_Done;
                return Time.frameCount >= m_ReadyFrame && Time.time >= m_ReadyTime;
            }
        }

        /// <summary>Runs the coroutine until its next yield.</summary>
        internal void Step()
        {
            m_WaitFor = null;
            m_ReadyTime = float.NegativeInfinity;
            int guard = 0;
            while (!m_Done)
            {
                if (m_Owner.m_Destroyed || m_Stack.Count == 0) { m_Done = true; return; }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { m_Done = true; Debug.LogException(ex); return; }
                if (m_Done) return;
                if (!moved) { m_Stack.Pop(); continue; }
                object cur = top.Current;
                if (++guard > 100000) { m_ReadyFrame = Time.frameCount + 1; return; }
                if (cur == null) { m_ReadyFrame = Time.frameCount + 1; return; }
                if (cur is WaitForSeconds w) { m_ReadyFrame = Time.frameCount + 1; m_ReadyTime = Time.time + w.m_Seconds; return; }
                if (cur is Coroutine c) { if (c.m_Done) continue; m_WaitFor = c; return; }
                if (cur is IEnumerator e) { m_Stack.Push(e); continue; }
                // An AsyncOperation here has no progress and is treated as already finished, so
                // the coroutine resumes within the same step. Unity instead suspends the coroutine
                // until the operation completes.
                if (cur is AsyncOperation) continue;
                m_ReadyFrame = Time.frameCount + 1;
                return;
            }
        }
    }
}
