// Stand-in for the Unity engine: GameObject, Component, Behaviour, Transform and RectTransform (the scene
// hierarchy with sibling order, activation, components and RequireComponent).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<Component> m_components = new List<Component>();
        private bool m_activeSelf = true;
        private Transform m_transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type transformType = Array.Exists(components, t => t == typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform);
            Attach((Component)Activator.CreateInstance(transformType, true));
            m_transform.AttachTo(null, false);
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        /// <summary>An unattached copy of source's own state, for Instantiate.</summary>
        internal GameObject(GameObject source, Type transformType)
        {
            name = source.name;
            tag = source.tag;
            m_activeSelf = source.m_activeSelf;
            Attach((Component)Activator.CreateInstance(transformType, true));
        }

        internal List<Component> Components => m_components;

        public Transform transform => m_transform;

        public GameObject gameObject => this;

        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// A plain string comparison: an undefined tag just gives false here, where Unity logs an
        /// error for a tag not defined in the project.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        #region Activation
        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return !m_destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_activeSelf = value;
            Engine.ActivationChanged(this, was);
        }
        #endregion

        #region Components
        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            if (c is Transform t)
            {
                m_transform = t;
                m_components.Insert(0, t);
                return;
            }
            m_components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Engine.Register(mb);
            }
        }

        internal void Detach(Component c)
        {
            m_components.Remove(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(m_transform is RectTransform))
                {
                    var rt = new RectTransform();
                    m_transform.ReplaceWith(rt);
                    m_components[0] = rt;
                    m_transform = rt;
                    rt.m_gameObject = this;
                }
                return m_transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                {
                    if (need != null && !need.IsAbstract && GetComponent(need) == null)
                    {
                        AddComponent(need);
                    }
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
            {
                mb.AwakeAndEnable();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T t && !c.m_destroyed)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T t && !c.m_destroyed)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            foreach (GameObject go in Engine.Subtree(this))
            {
                if (includeInactive || go.activeInHierarchy)
                {
                    result.AddRange(go.GetComponents<T>());
                }
            }
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            foreach (Component c in GetComponentsInChildren<Component>(includeInactive))
            {
                if (type.IsInstanceOfType(c))
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }
        #endregion

        #region Find
        /// <summary>The first active object with this name in hierarchy order (a path "a/b" is looked up below the
        /// root object a).</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string root = name.Substring(0, name.IndexOf('/'));
                foreach (GameObject go in Engine.Roots)
                {
                    Transform t = go.name == root ? go.transform.Find(name.Substring(root.Length + 1)) : null;
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in Engine.Hierarchy(true))
            {
                if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag no object carries gives null here, even when that tag is not defined at all; Unity
        /// throws a UnityException for an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.Hierarchy(true))
            {
                if (go.tag == tag)
                {
                    return go;
                }
            }
            return null;
        }
        #endregion
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;

        public Transform transform => m_gameObject?.transform;

        public override string name
        {
            get { return m_gameObject?.name; }
            set { m_gameObject.name = value; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_gameObject.CompareTag(tag);
        }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);

        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_gameObject.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) =>
            m_gameObject.GetComponentsInChildren(includeInactive, result);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            m_gameObject.GetComponentsInChildren(type, includeInactive);
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                    (this as MonoBehaviour)?.EnabledChanged();
                }
            }
        }

        public bool isActiveAndEnabled => m_enabled && !m_destroyed && gameObject != null && gameObject.activeInHierarchy;
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] private Transform m_parent;
        [NonSerialized] private List<Transform> m_children = new List<Transform>();
        private Vector3 m_localPosition;
        private Vector3 m_localScale = Vector3.one;
        private Quaternion m_localRotation = Quaternion.identity;

        internal List<Transform> Children => m_children;

        #region Hierarchy
        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value); }
        }

        public int childCount => m_children.Count;

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_parent || (parent != null && parent.IsChildOf(this)))
            {
                return;
            }
            bool was = gameObject.activeInHierarchy;
            AttachTo(parent, worldPositionStays);
            Engine.ActivationChanged(gameObject, was);
        }

        /// <summary>Moves this transform under parent (null: a root object, last in order) without any message.</summary>
        internal void AttachTo(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            Siblings()?.Remove(this);
            m_parent = parent;
            (parent != null ? parent.m_children : Engine.RootTransforms).Add(this);
            // Only the world position is kept; Unity's worldPositionStays also keeps world
            // rotation and scale, which here change with the new parent.
            if (worldPositionStays)
            {
                position = world;
            }
        }

        internal void Unlink()
        {
            Siblings()?.Remove(this);
            m_parent = null;
        }

        internal void ReplaceWith(Transform other)
        {
            other.m_parent = m_parent;
            other.m_children = m_children;
            other.m_localPosition = m_localPosition;
            other.m_localScale = m_localScale;
            foreach (Transform c in m_children)
            {
                c.m_parent = other;
            }
            List<Transform> siblings = Siblings();
            if (siblings != null)
            {
                siblings[siblings.IndexOf(this)] = other;
            }
        }

        private List<Transform> Siblings()
        {
            if (m_parent != null)
            {
                return m_parent.m_children;
            }
            return Engine.RootTransforms.Contains(this) ? Engine.RootTransforms : null;
        }

        public int GetSiblingIndex()
        {
            return Siblings()?.IndexOf(this) ?? 0;
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings();
            if (siblings == null)
            {
                return;
            }
            siblings.Remove(this);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.m_parent)
            {
                if (t == parent)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>A child by name, or by a path of names "a/b"; inactive children too.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.m_children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_children.Count; i++)
            {
                yield return m_children[i];
            }
        }
        #endregion

        #region Position (no rotation is applied)
        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        /// <summary>
        /// Returns and sets the local rotation, unlike Unity, where rotation is the world rotation;
        /// position, lossyScale and Translate ignore it.
        /// </summary>
        public Quaternion rotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        /// <summary>
        /// Private here, while Unity exposes lossyScale; it multiplies the local scales up the
        /// chain and ignores rotation.
        /// </summary>
        private Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, m_localPosition); }
            set
            {
                if (m_parent == null)
                {
                    m_localPosition = value;
                    return;
                }
                Vector3 s = m_parent.lossyScale, d = value - m_parent.position;
                m_localPosition = new Vector3(s.x != 0 ? d.x / s.x : 0, s.y != 0 ? d.y / s.y : 0, s.z != 0 ? d.z / s.z : 0);
            }
        }

        public void Translate(float x, float y, float z)
        {
            // Moves by the offset in world space; Unity's default Space.Self would turn the offset
            // by the object's rotation first.
            position += new Vector3(x, y, z);
        }
        #endregion
    }

    /// <summary>A UI transform: a size around a centre pivot (anchors are not modelled).</summary>
    public sealed class RectTransform : Transform
    {
        private Vector2 m_sizeDelta = new Vector2(100f, 100f);
        /// <summary>
        /// The pivot is fixed at the centre here; Unity's RectTransform has a settable pivot that
        /// rect, offsetMin and positioning follow.
        /// </summary>
        private static readonly Vector2 s_pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta
        {
            get { return m_sizeDelta; }
            set { m_sizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect => new Rect(-s_pivot.x * m_sizeDelta.x, -s_pivot.y * m_sizeDelta.y, m_sizeDelta.x, m_sizeDelta.y);

        /// <summary>The lower left corner relative to the anchor; setting it keeps the upper right corner.</summary>
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_sizeDelta, s_pivot); }
            set
            {
                Vector2 d = value - offsetMin;
                m_sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - s_pivot);
            }
        }
    }
}
