// Stand-in for Unity's UnityEngine.Object: the members the mod calls, not the real library.
// FindObjectsOfType only the tests call, to find what a skill left in the world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// As in Unity, a destroyed object compares equal to null and is false as a bool. Destroy
    /// takes effect at the end of the world's current frame (or after its delay, see World);
    /// DestroyImmediate at once. Instantiate clones a GameObject's whole hierarchy, see Clone below.
    /// </summary>
    public partial class Object
    {
        static int nextInstanceId;

        int instanceId = ++nextInstanceId;
        internal bool destroyed;
        string nameValue = "";

        public virtual string name
        {
            get => nameValue;
            set => nameValue = value ?? "";
        }

        internal int GetInstanceID() => instanceId;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && destroyed;
        }

        public override int GetHashCode() => instanceId;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj is null) return;
            World.DestroyLater(obj, t);
        }

        public static void DestroyImmediate(Object obj) => World.DestroyNow(obj);

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => World.DestroyNow(obj);

        // The live components of type T in the world (not prefabs, not inactive).
        public static T[] FindObjectsOfType<T>() where T : Object => World.FindLive<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null, null, false);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation, false);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation, false);

        /// <summary>
        /// The clone of a GameObject (or of a component's GameObject, returning the clone's
        /// matching component) copies the hierarchy: each object's name, layer and active flag,
        /// each transform's local position, rotation and scale, each component of the same type
        /// with the instance fields (public and private) of its own classes and the enabled flag.
        /// Field values are copied shallowly, with Unity's serializer in mind:
        /// - a reference to an object of the original hierarchy points at its counterpart in the
        ///   clone; other Unity objects (assets, other objects) are shared;
        /// - arrays and List&lt;T&gt; are copied into new ones (elements mapped the same way), and
        ///   structs get the same treatment field by field;
        /// - delegates (events) and other System collections (Dictionary, HashSet, Queue...) are not
        ///   copied: the clone keeps what its own constructor made, as Unity doesn't serialize them;
        /// - any other object is shared.
        /// A live clone then receives Awake and OnEnable (World); asPrefab makes it a prefab instead.
        /// Other objects (materials, ScriptableObjects) are copied member by member.
        /// </summary>
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation, bool asPrefab)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.instanceId = ++nextInstanceId;
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            GameObject root = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component component) CopyFields(component, (Component)pair.Value, map);
            }
            root.name = source.name + "(Clone)";
            root.isPrefab = asPrefab;

            Transform t = root.transform;
            Transform from = source.transform;
            if (position.HasValue)
            {
                t.SetParentQuiet(parent, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent is null)
            {
                t.localPositionValue = from.position;
                t.localRotationValue = from.rotation;
            }
            else if (worldPositionStays)
            {
                Vector3 p = from.position;
                Quaternion r = from.rotation;
                t.SetParentQuiet(parent, false);
                t.position = p;
                t.rotation = r;
            }
            else
            {
                t.SetParentQuiet(parent, false);
            }

            World.Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            clone.SetActiveQuiet(source.activeSelf);
            clone.layer = source.layer;
            Transform from = source.transform;
            Transform to = clone.transform;
            if (from is RectTransform) to = clone.ReplaceTransform(from.GetType());
            to.localPositionValue = from.localPositionValue;
            to.localRotationValue = from.localRotationValue;
            to.localScaleValue = from.localScaleValue;
            map[source] = clone;
            map[from] = to;
            foreach (Component component in source.components)
            {
                if (component is Transform || component.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.Attach(copy);
                if (component is Behaviour behaviour) ((Behaviour)copy).enabledValue = behaviour.enabledValue;
                map[component] = copy;
            }
            foreach (Transform child in from.children)
            {
                if (child.destroyed) continue;
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.SetParentQuiet(to, false);
            }
            return clone;
        }

        // The framework's own classes: their state is copied above, not field by field.
        static readonly HashSet<Type> frameworkTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform)
        };

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] CopiedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !frameworkTypes.Contains(t); t = t.BaseType)
            {
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in CopiedFields(from.GetType()))
            {
                object original = field.GetValue(from);
                if (original is IList items && !(original is Array) && field.GetValue(to) is IList own && own.GetType() == items.GetType())
                {
                    if (ReferenceEquals(own, items)) continue;
                    // The clone's own list (its constructor made it) takes the items, so anything
                    // built around that list still sees them.
                    own.Clear();
                    foreach (object item in items) own.Add(Taken(item, map));
                    continue;
                }
                object value = CloneValue(original, map);
                if (!ReferenceEquals(value, Keep)) field.SetValue(to, value);
            }
        }

        // Marks a value the clone doesn't take (it keeps its own).
        static readonly object Keep = new object();

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object unityObject) return map.TryGetValue(unityObject, out Object mapped) ? mapped : unityObject;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Type) return value;
            if (value is Delegate) return Keep;
            if (value is Array array)
            {
                if (array.Rank != 1) return array.Clone();
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Taken(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(Taken(item, map));
                return list;
            }
            if (type.IsValueType)
            {
                if (!HasReferences(type)) return value;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    field.SetValue(value, Taken(field.GetValue(value), map));
                }
                return value;
            }
            if (type.Namespace != null && type.Namespace.StartsWith("System.Collections")) return Keep;
            return value;
        }

        static object Taken(object value, Dictionary<Object, Object> map)
        {
            object copy = CloneValue(value, map);
            return ReferenceEquals(copy, Keep) ? value : copy;
        }

        static readonly Dictionary<Type, bool> referenceCache = new Dictionary<Type, bool>();

        // Whether a struct holds references (directly or in nested structs).
        static bool HasReferences(Type type)
        {
            if (referenceCache.TryGetValue(type, out bool has)) return has;
            referenceCache[type] = false;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type f = field.FieldType;
                if (f.IsPrimitive || f.IsEnum) continue;
                if (!f.IsValueType || HasReferences(f))
                {
                    has = true;
                    break;
                }
            }
            referenceCache[type] = has;
            return has;
        }

        sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(Object a, Object b) => ReferenceEquals(a, b);

            public int GetHashCode(Object o) => RuntimeHelpers.GetHashCode(o);
        }
    }
}
