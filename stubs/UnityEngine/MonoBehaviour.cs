// Stand-in for the Unity engine: MonoBehaviour and the player loop (Awake, OnEnable/OnDisable, Start, FixedUpdate,
// Update, LateUpdate, OnGUI, OnDestroy and the application messages, found by name on the script types).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awoken;
        [NonSerialized] internal bool m_enabledState;
        [NonSerialized] internal bool m_started;

        #region Lifecycle
        internal void AwakeAndEnable()
        {
            if (!m_awoken)
            {
                m_awoken = true;
                Engine.Send(this, "Awake");
            }
            if (enabled && !m_enabledState && !m_destroyed && gameObject.activeInHierarchy)
            {
                m_enabledState = true;
                Engine.Send(this, "OnEnable");
            }
        }

        internal void EnabledChanged()
        {
            if (!m_awoken || m_destroyed || !gameObject.activeInHierarchy)
            {
                return;
            }
            if (enabled && !m_enabledState)
            {
                m_enabledState = true;
                Engine.Send(this, "OnEnable");
            }
            else if (!enabled && m_enabledState)
            {
                m_enabledState = false;
                Engine.Send(this, "OnDisable");
            }
        }

        /// <summary>Its object left the active hierarchy: OnDisable, and its coroutines end.</summary>
        internal void Deactivated()
        {
            if (m_enabledState)
            {
                m_enabledState = false;
                Engine.Send(this, "OnDisable");
            }
            Scheduler.StopCoroutines(this, c => true);
        }
        #endregion

        #region Coroutines
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Scheduler.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Scheduler.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Scheduler.StopCoroutines(this, c => c == routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Scheduler.StopCoroutines(this, c => c.m_routine == routine);
        }

        public void StopCoroutine(string methodName)
        {
            Scheduler.StopCoroutines(this, c => c.m_method == methodName);
        }

        public void StopAllCoroutines()
        {
            Scheduler.StopCoroutines(this, c => true);
        }
        #endregion

        #region Invoke
        public void Invoke(string methodName, float time)
        {
            Scheduler.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Scheduler.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Scheduler.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Scheduler.CancelInvokes(this, methodName);
        }

        public bool IsInvoking()
        {
            return Scheduler.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return Scheduler.IsInvoking(this, methodName);
        }
        #endregion
    }

    /// <summary>The scene registry and the player loop's pieces (not a Unity type).</summary>
    internal static class Engine
    {
        internal static readonly List<Transform> RootTransforms = new List<Transform>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

        #region Hierarchy
        internal static IEnumerable<GameObject> Roots
        {
            get
            {
                foreach (Transform t in RootTransforms.ToArray())
                {
                    yield return t.gameObject;
                }
            }
        }

        /// <summary>Every object in hierarchy order (depth first, sibling order); activeOnly skips inactive
        /// branches.</summary>
        internal static IEnumerable<GameObject> Hierarchy(bool activeOnly)
        {
            foreach (GameObject root in Roots)
            {
                foreach (GameObject go in Walk(root, activeOnly))
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            return Walk(go, false);
        }

        private static IEnumerable<GameObject> Walk(GameObject go, bool activeOnly)
        {
            if (activeOnly && !go.activeSelf)
            {
                yield break;
            }
            yield return go;
            foreach (Transform child in go.transform.Children.ToArray())
            {
                foreach (GameObject x in Walk(child.gameObject, activeOnly))
                {
                    yield return x;
                }
            }
        }

        internal static void Register(MonoBehaviour b)
        {
            s_behaviours.Add(b);
        }

        internal static List<MonoBehaviour> Behaviours => s_behaviours;
        #endregion

        #region Activation
        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now)
            {
                Activate(go);
            }
            else if (wasActive && !now)
            {
                Deactivate(go);
            }
        }

        /// <summary>go became active in the hierarchy: Awake (first time) and OnEnable per behaviour, then the
        /// children.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.Components.ToArray())
            {
                if (go.m_destroyed || !go.activeInHierarchy)
                {
                    return;
                }
                if (c is MonoBehaviour mb && !mb.m_destroyed)
                {
                    mb.AwakeAndEnable();
                }
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.Components.ToArray())
            {
                (c as MonoBehaviour)?.Deactivated();
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }
        #endregion

        #region Destroy
        internal static void DestroyLater(Object o, float delay)
        {
            s_destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
        }

        internal static void DestroyNow(Object o)
        {
            switch (o)
            {
                case GameObject go:
                    if (go.activeInHierarchy)
                    {
                        Deactivate(go);
                    }
                    go.transform.Unlink();
                    Kill(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        mb.Deactivated();
                        if (mb.m_awoken)
                        {
                            Send(mb, "OnDestroy");
                        }
                        Scheduler.CancelInvokes(mb, null);
                    }
                    c.gameObject.Detach(c);
                    c.m_destroyed = true;
                    break;
                default:
                    o.m_destroyed = true;
                    break;
            }
        }

        private static void Kill(GameObject go)
        {
            foreach (Component c in go.Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_awoken)
                    {
                        Send(mb, "OnDestroy");
                    }
                    Scheduler.StopCoroutines(mb, x => true);
                    Scheduler.CancelInvokes(mb, null);
                }
                c.m_destroyed = true;
            }
            go.m_destroyed = true;
            foreach (Transform child in go.transform.Children.ToArray())
            {
                Kill(child.gameObject);
            }
        }

        /// <summary>The Destroy calls whose time has come, at the end of a frame.</summary>
        internal static void ProcessDestroyQueue()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<KeyValuePair<Object, float>> due = s_destroyQueue.FindAll(p => p.Value <= Time.time);
                if (due.Count == 0)
                {
                    return;
                }
                s_destroyQueue.RemoveAll(p => p.Value <= Time.time);
                foreach (KeyValuePair<Object, float> p in due)
                {
                    if (p.Key)
                    {
                        DestroyNow(p.Key);
                    }
                }
            }
        }
        #endregion

        #region Messages
        /// <summary>A message method of the script: instance, any visibility, declared on the type or a base type
        /// below MonoBehaviour; the lookup is cached per type.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            lock (s_methods)
            {
                if (s_methods.TryGetValue(key, out MethodInfo cached))
                {
                    return cached;
                }
                MethodInfo found = null;
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                          BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                return s_methods[key] = found;
            }
        }

        /// <summary>Calls the message if the script has it; an exception is logged and the caller goes on, as in
        /// Unity.</summary>
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), message, args.Length);
            if (m == null)
            {
                return;
            }
            try
            {
                if (m.Invoke(b, args.Length == 0 ? null : args) is IEnumerator routine && b.isActiveAndEnabled)
                {
                    b.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static void RunStarts()
        {
            for (int i = 0; i < s_behaviours.Count; i++)
            {
                MonoBehaviour b = s_behaviours[i];
                if (!b.m_started && b.m_enabledState && !b.m_destroyed)
                {
                    b.m_started = true;
                    Send(b, "Start");
                }
            }
        }

        /// <summary>One loop message (Update, FixedUpdate, ...) to every started, enabled, active behaviour present
        /// when the pass began.</summary>
        internal static void Broadcast(string message)
        {
            int count = s_behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour b = s_behaviours[i];
                if (b.m_started && b.m_enabledState && !b.m_destroyed)
                {
                    Send(b, message);
                }
            }
        }

        /// <summary>An application message (OnApplicationPause/Quit) to behaviours that have woken.</summary>
        internal static void SendApplicationMessage(string message, bool activeOnly, params object[] args)
        {
            foreach (MonoBehaviour b in s_behaviours.ToArray())
            {
                if (b.m_awoken && !b.m_destroyed && (!activeOnly || b.gameObject.activeInHierarchy))
                {
                    Send(b, message, args);
                }
            }
        }

        internal static void Sweep()
        {
            s_behaviours.RemoveAll(b => b.m_destroyed);
            Scheduler.Sweep();
        }

        internal static void Clear()
        {
            foreach (Transform root in RootTransforms.ToArray())
            {
                if (root.gameObject)
                {
                    DestroyNow(root.gameObject);
                }
            }
            RootTransforms.Clear();
            s_behaviours.Clear();
            s_destroyQueue.Clear();
            Scheduler.Clear();
        }
        #endregion
    }
}
