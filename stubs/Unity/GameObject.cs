// Stand-in for Unity's UnityEngine.GameObject: the members the mod calls, not the real library.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A GameObject made with new is live: its MonoBehaviours get their messages from the world
    /// (World). One whose root is a prefab (isPrefab) is not: see World.
    /// </summary>
    public partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        // A prefab (an asset, or R2API's InstantiateClone): its hierarchy is never live.
        internal bool isPrefab;

        bool active = true;
        Transform transformValue;

        public GameObject(string name)
        {
            this.name = name;
            transformValue = new Transform();
            Attach(transformValue);
            World.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components) AddComponent(type);
        }

        public Transform transform => transformValue;

        public int layer { get; set; }

        public bool activeSelf => active;

        // False for an object under an inactive parent and for every object of a prefab.
        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transformValue.parentValue;
                return active && (parent is null ? !isPrefab : parent.gameObject.activeInHierarchy);
            }
        }

        // Active along the object's own hierarchy, whether or not it is a prefab: what the
        // component searches go by (so they work on prefabs during setup, as in Unity's assets).
        internal bool activeInTree
        {
            get
            {
                Transform parent = transformValue.parentValue;
                return active && (parent is null || parent.gameObject.activeInTree);
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            World.Refresh(this);
        }

        internal void SetActiveQuiet(bool value)
        {
            active = value;
        }

        internal void Attach(Component component)
        {
            component.gameObjectValue = this;
            components.Add(component);
            if (component is Collider collider) World.colliders.Add(collider);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                // A RectTransform takes the place of the plain Transform, as in Unity.
                if (componentType == typeof(Transform) || transformValue.GetType() == componentType) return null;
                return ReplaceTransform(componentType);
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            World.Refresh(component);
            return component;
        }

        internal Transform ReplaceTransform(Type type)
        {
            Transform old = transformValue;
            var replacement = (Transform)Activator.CreateInstance(type, true);
            replacement.gameObjectValue = this;
            replacement.localPositionValue = old.localPositionValue;
            replacement.localRotationValue = old.localRotationValue;
            replacement.localScaleValue = old.localScaleValue;
            replacement.parentValue = old.parentValue;
            if (!(old.parentValue is null))
            {
                List<Transform> siblings = old.parentValue.children;
                siblings[siblings.IndexOf(old)] = replacement;
            }
            foreach (Transform child in old.children)
            {
                child.parentValue = replacement;
                replacement.children.Add(child);
            }
            old.children.Clear();
            old.parentValue = null;
            old.destroyed = true;
            components[components.IndexOf(old)] = replacement;
            transformValue = replacement;
            return replacement;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found, true);
            return found.Count > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found, false);
            return found.ToArray();
        }

        internal T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transformValue; !(t is null); t = t.parentValue)
            {
                if (!includeInactive && !t.gameObject.activeInTree) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        // Depth first, this object first, as Unity's searches.
        static bool Collect<T>(GameObject go, bool includeInactive, List<T> found, bool firstOnly)
        {
            if (!includeInactive && !go.activeInTree) return false;
            foreach (Component c in go.components)
            {
                if (c is T t)
                {
                    found.Add(t);
                    if (firstOnly) return true;
                }
            }
            foreach (Transform child in go.transformValue.children.ToArray())
            {
                if (Collect(child.gameObject, includeInactive, found, firstOnly)) return true;
            }
            return false;
        }

        // A plain primitive (the mod makes spheres): mesh filter, renderer and a sphere collider.
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            go.AddComponent<SphereCollider>();
            return go;
        }
    }
}
