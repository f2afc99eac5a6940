// Stand-in for the Unity engine: coroutines (yield null/0, WaitForSeconds, WaitForSecondsRealtime, nested
// IEnumerator and Coroutine) and Invoke/InvokeRepeating by method name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>
    /// Unlike Unity's WaitForSecondsRealtime, which is a CustomYieldInstruction with keepWaiting
    /// and Reset, this stub is a bare holder of waitTime that only Coroutine.Resume recognizes, by
    /// its type.
    /// </summary>
    public class WaitForSecondsRealtime
    {
        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal readonly string m_method;
        internal bool m_done;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private int m_frame;
        private float m_until;
        private bool m_realtime;
        private Coroutine m_waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            m_owner = owner;
            m_routine = routine;
            m_method = method;
            m_stack.Push(routine);
        }

        internal bool WaitsFor(Coroutine other) => m_waitFor == other;

        internal bool Due
        {
            get
            {
                if (m_waitFor != null)
                {
                    return m_waitFor.m_done;
                }
                if (Time.frameCount <= m_frame)
                {
                    return false;
                }
                return (m_realtime ? Time.realtimeSinceStartup : Time.time) >= m_until;
            }
        }

        /// <summary>Runs the routine up to its next yield and notes what it waits for.</summary>
        internal void Resume()
        {
            while (!m_done)
            {
                if (m_stack.Count == 0)
                {
                    m_done = true;
                    Scheduler.ResumeWaiters(this);
                    return;
                }
                IEnumerator top = m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    m_done = true;
                    Debug.LogException(e);
                    return;
                }
                if (m_done)
                {
                    return;
                }
                if (!moved)
                {
                    m_stack.Pop();
                    continue;
                }
                object y = top.Current;
                m_waitFor = null;
                m_frame = Time.frameCount;
                m_realtime = false;
                m_until = 0f;
                switch (y)
                {
                    case IEnumerator nested:
                        m_stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.m_done)
                        {
                            continue;
                        }
                        m_waitFor = other;
                        return;
                    case WaitForSeconds w:
                        m_until = Time.time + w.m_Seconds;
                        return;
                    case WaitForSecondsRealtime r:
                        m_realtime = true;
                        m_until = Time.realtimeSinceStartup + r.waitTime;
                        return;
                    // A yielded object not matched above only holds the coroutine until the next
                    // frame here, while Unity gives some yield instructions, such as
                    // WaitForEndOfFrame and WaitForFixedUpdate, their own timing.
                    default:
                        // null, 0 or anything else: the next frame.
                        return;
                }
            }
        }
    }

    /// <summary>The running coroutines and pending Invokes (not a Unity type).</summary>
    internal static class Scheduler
    {
        private sealed class InvokeCall
        {
            internal MonoBehaviour Owner;
            internal string Method;
            internal float Time;
            internal float Rate;
            internal bool Cancelled;
        }

        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<InvokeCall> s_invokes = new List<InvokeCall>();

        #region Coroutines
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, method);
            s_coroutines.Add(c);
            c.Resume();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in s_coroutines)
            {
                if (c.m_owner == (object)owner && which(c))
                {
                    c.m_done = true;
                }
            }
        }

        /// <summary>A coroutine that yielded the finished one goes on at once.</summary>
        internal static void ResumeWaiters(Coroutine finished)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (!c.m_done && c.WaitsFor(finished))
                {
                    c.Resume();
                }
            }
        }

        /// <summary>Resumes every coroutine whose wait is over (once per frame, after Update).</summary>
        internal static void RunCoroutines()
        {
            int count = s_coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine c = s_coroutines[i];
                if (!c.m_done && c.Due)
                {
                    c.Resume();
                }
            }
        }
        #endregion

        #region Invoke
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            s_invokes.Add(new InvokeCall { Owner = owner, Method = method, Time = UnityEngine.Time.time + delay, Rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (InvokeCall c in s_invokes)
            {
                if (c.Owner == (object)owner && (method == null || c.Method == method))
                {
                    c.Cancelled = true;
                }
            }
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_invokes.Exists(c => !c.Cancelled && c.Owner == (object)owner && (method == null || c.Method == method));
        }

        /// <summary>Calls the due Invokes; a repeating one is called as often as its rate fits in the frame.</summary>
        internal static void RunInvokes()
        {
            int count = s_invokes.Count;
            for (int i = 0; i < count; i++)
            {
                InvokeCall c = s_invokes[i];
                for (int guard = 0; guard < 1000 && !c.Cancelled && UnityEngine.Time.time >= c.Time; guard++)
                {
                    MethodInfo m = Engine.FindMethod(c.Owner.GetType(), c.Method, 0);
                    if (c.Owner.m_destroyed || m == null)
                    {
                        if (m == null)
                        {
                            Debug.LogError("Trying to Invoke method: " + c.Owner.GetType().Name + "." + c.Method + " couldn't be called.");
                        }
                        c.Cancelled = true;
                        break;
                    }
                    if (c.Rate < 0f)
                    {
                        c.Cancelled = true;
                    }
                    c.Time = c.Rate > 0f ? c.Time + c.Rate : UnityEngine.Time.time + 1e-6f;
                    Engine.Send(c.Owner, c.Method);
                    if (c.Rate <= 0f)
                    {
                        break;
                    }
                }
            }
        }
        #endregion

        internal static void Sweep()
        {
            s_coroutines.RemoveAll(c => c.m_done);
            s_invokes.RemoveAll(c => c.Cancelled);
        }

        internal static void Clear()
        {
            s_coroutines.Clear();
            s_invokes.Clear();
        }
    }
}
