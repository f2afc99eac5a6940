// Stand-in for the Unity engine: UnityEngine.Events (UnityAction, UnityEvent and its generic forms).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>The listeners of an event, called in the order they were added.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// Only runtime listeners exist here; Unity's persistent listeners, set in the Inspector
        /// and serialized, have no counterpart.
        /// </summary>
        [NonSerialized] internal List<Delegate> m_listeners = new List<Delegate>();

        public void RemoveAllListeners()
        {
            m_listeners.Clear();
        }

        protected void Add(Delegate d)
        {
            m_listeners.Add(d);
        }

        /// <summary>
        /// Removes only the first equal delegate, where Unity removes every runtime listener with
        /// the same target and method.
        /// </summary>
        protected void Remove(Delegate d)
        {
            m_listeners.Remove(d);
        }

        protected Delegate[] Listeners => m_listeners.ToArray();

        /// <summary>A copy for Instantiate: the same listeners, those whose target is inside the copied hierarchy
        /// bound to the copy.</summary>
        internal UnityEventBase CloneFor(IDictionary<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate d in m_listeners)
            {
                copy.m_listeners.Add(d.Target != null && map.TryGetValue(d.Target, out object target)
                    ? Delegate.CreateDelegate(d.GetType(), target, d.Method)
                    : d);
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (Delegate d in Listeners)
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Listeners)
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in Listeners)
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }
}
