// Stand-in for the Unity engine: Object (destroyed objects compare equal to null), Instantiate, Destroy, Find, the
// inspector attributes, ScriptableObject and the plain asset types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] private string m_name = string.Empty;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public int GetInstanceID()
        {
            // Built from the runtime's identity hash code, which need not be unique across live
            // objects, unlike Unity's instance IDs.
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return m_destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        #region Null semantics
        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            // This stub uses plain reference equality, so a destroyed object does not Equals null,
            // unlike Unity, where Equals follows the same null rule as ==.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return GetInstanceID();
        }
        #endregion

        #region Destroy
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj))
            {
                Engine.DestroyLater(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.DestroyNow(obj);
            }
        }
        #endregion

        #region Find
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.Hierarchy(true))
            {
                Component c = go.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in Engine.Hierarchy(true))
            {
                list.AddRange(go.GetComponents<T>());
            }
            return list.ToArray();
        }
        #endregion

        #region Instantiate
        public static Object Instantiate(Object original)
        {
            return Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true, position, rotation);
        }

        /// <summary>
        /// A deep copy of the original's hierarchy: new objects and new component instances, their serialized fields
        /// copied and every reference into the copied hierarchy pointed at the copy. Its Awake/OnEnable run at once when
        /// the copy is active in the hierarchy.
        /// </summary>
        private static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A non-scene asset gets a shallow MemberwiseClone here, so arrays, lists and
                // other reference fields are shared with the original, while Unity makes a
                // serialized copy.
                Object asset = (Object)original.MemberwiseClone();
                asset.name = original.name + "(Clone)";
                return asset;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, map);
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component)
                {
                    SerializedCopy.CopyFields(pair.Key, pair.Value, map, 0);
                }
            }
            copy.name = source.name + "(Clone)";
            copy.transform.AttachTo(parent, worldStays);
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }
            if (copy.activeInHierarchy)
            {
                Engine.Activate(copy);
            }
            return (Object)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source, source.transform.GetType());
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.Components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.Children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.AttachTo(copy.transform, false);
            }
            return copy;
        }
        #endregion
    }

    /// <summary>Copies fields as Unity's serializer would, for Instantiate.</summary>
    internal static class SerializedCopy
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Engine types copy all their own state (fields not marked NonSerialized); other types copy fields that are
        /// public or [SerializeField], not static, readonly or [NonSerialized], and of a type Unity serializes.
        /// </summary>
        internal static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                if (TryClone(f.GetValue(from), map, depth, out object value))
                {
                    f.SetValue(to, value);
                }
            }
        }

        private static FieldInfo[] Fields(Type type)
        {
            lock (s_fields)
            {
                if (s_fields.TryGetValue(type, out FieldInfo[] cached))
                {
                    return cached;
                }
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                {
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                        BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute), false) || (!engine && (f.IsInitOnly ||
                                                              !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))))
                        {
                            continue;
                        }
                        list.Add(f);
                    }
                }
                return s_fields[type] = list.ToArray();
            }
        }

        private static bool TryClone(object v, Dictionary<object, object> map, int depth, out object result)
        {
            result = v;
            // A null string or a null [Serializable] class field stays null here, while Unity's
            // serializer gives an empty string or a new instance of the field's type.
            if (v == null)
            {
                return true;
            }
            Type t = v.GetType();
            if (v is Object o)
            {
                result = map.TryGetValue(o, out object copy) ? copy : o;
                return true;
            }
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType)
            {
                return true;
            }
            if (v is Events.UnityEventBase e)
            {
                result = e.CloneFor(map);
                return true;
            }
            if (t.IsArray)
            {
                var a = (Array)v;
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    if (!TryClone(a.GetValue(i), map, depth, out object item))
                    {
                        return false;
                    }
                    n.SetValue(item, i);
                }
                result = n;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v)
                {
                    if (!TryClone(x, map, depth, out object item))
                    {
                        return false;
                    }
                    n.Add(item);
                }
                result = n;
                return true;
            }
            // A [Serializable] class of the game is copied by value, as Unity does (to a depth of 10).
            bool system = t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System") ||
                          (t.Namespace ?? "").StartsWith("Newtonsoft");
            if (t.IsDefined(typeof(SerializableAttribute), false) && !system && !(v is Delegate) && depth < 10 &&
                t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null)
            {
                // The copy takes the runtime type of the value, while Unity's serializer, outside
                // SerializeReference, rebuilds it as the field's declared type.
                object n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map, depth + 1);
                result = n;
                return true;
            }
            return false;
        }
    }

    #region Attributes
    [AttributeUsage(AttributeTargets.All)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        /// <summary>
        /// There is no three-type constructor here, unlike Unity, so m_Type2 is never set.
        /// </summary>
        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }
    #endregion

    #region Assets
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // No Awake or OnEnable of the new instance runs here, unlike Unity's CreateInstance.
            var o = (T)Activator.CreateInstance(typeof(T), true);
            o.name = typeof(T).Name;
            return o;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Texture : Object
    {
    }

    public enum RenderTextureFormat
    {
        Default
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth and format arguments are ignored and not kept, unlike Unity's RenderTexture.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }
    #endregion
}
