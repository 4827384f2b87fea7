// Stand-in for Unity's player loop (not a Unity type): the world the stand-in objects live in and its tick.
// onUpdate only the tests watch, to sample what a skill has in the world frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The world: every GameObject made, the MonoBehaviour messages, the clock and deferred destruction.
    ///
    /// Live and prefab. A GameObject made with <c>new GameObject(...)</c> is live. One made by
    /// <see cref="CreatePrefab"/> (the assets AssetBundle, Addressables and the game's asset
    /// stand-ins serve) or by <see cref="InstantiatePrefab"/> (R2API's PrefabAPI.InstantiateClone)
    /// has <c>isPrefab</c> set: like Unity's assets it is never active in the hierarchy, so neither
    /// it nor anything under it gets a message, however components are added to it. Instantiate of
    /// a prefab yields a live object (unless placed under a prefab).
    ///
    /// Messages, found by name on the behaviour's class and its bases, public or private, without
    /// parameters, and sent as Unity sends them:
    /// - Awake: when the behaviour's GameObject is first active in the hierarchy (at once on
    ///   AddComponent or Instantiate of an active live object, or later on SetActive/SetParent);
    /// - OnEnable / OnDisable: when "enabled and active in the hierarchy" turns on / off;
    /// - Start: once, before the behaviour's first FixedUpdate or Update;
    /// - FixedUpdate, Update, LateUpdate: each step of <see cref="Tick"/>, in that order, ordered by
    ///   [DefaultExecutionOrder] and then by when each behaviour woke;
    /// - OnDestroy: on destruction, if it had woken (after OnDisable).
    /// ScriptableObject.CreateInstance sends Awake and OnEnable. A message that throws is logged
    /// (Debug.LogException), and the world goes on, as Unity does.
    ///
    /// The clock. One frame is one fixed step of Time.fixedDeltaTime (1/60 s): each step advances
    /// Time.time, fixedTime and unscaledTime together, with deltaTime = fixedDeltaTime, then sends
    /// FixedUpdate, sends Update, raises <see cref="onUpdate"/>,
    /// sends LateUpdate, and at the end of the frame destroys what Object.Destroy asked for
    /// whose delay has run out.
    /// </summary>
    public static partial class World
    {
        // Every GameObject made and not destroyed, live or prefab, in the order made.
        internal static readonly List<GameObject> objects = new List<GameObject>();

        // Colliders for the physics queries (Physics filters the live, enabled ones).
        internal static readonly List<Collider> colliders = new List<Collider>();

        // Behaviours that have woken, in that order; destroyed ones drop out.
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();

        static double clock;
        static double owed;
        static bool stepping;

        /// <summary>Raised each frame after the behaviours' Update, before LateUpdate.</summary>
        public static event Action onUpdate;

        /// <summary>
        /// Runs the world for the given time: as many whole fixed steps as it holds; a remainder
        /// shorter than a step is carried to the next call.
        /// </summary>
        public static void Tick(float seconds)
        {
            owed += seconds;
            double step = Time.fixedDeltaTime;
            while (owed + 1e-6 >= step)
            {
                owed -= step;
                Step();
            }
        }

        /// <summary>One frame, which is one fixed step.</summary>
        public static void Step()
        {
            if (stepping) throw new InvalidOperationException("World.Step called from inside a step");
            stepping = true;
            try
            {
                float dt = Time.fixedDeltaTime;
                clock += dt;
                Time.deltaTime = dt;
                Time.time = (float)clock;
                Time.fixedTime = (float)clock;
                Time.unscaledTime = (float)clock;

                foreach (MonoBehaviour b in Ticking()) Run(b, "FixedUpdate");
                foreach (MonoBehaviour b in Ticking()) Run(b, "Update");
                Raise(onUpdate);
                foreach (MonoBehaviour b in Ticking()) Run(b, "LateUpdate");
                EndOfFrame();
            }
            finally
            {
                stepping = false;
            }
        }

        /// <summary>A new, empty prefab GameObject: its components get no messages.</summary>
        internal static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            go.isPrefab = true;
            return go;
        }

        /// <summary>A prefab copy of the original (see Object.Instantiate), made without any message.</summary>
        internal static GameObject InstantiatePrefab(GameObject original)
        {
            return (GameObject)Object.Clone(original, null, false, null, null, true);
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        // The live components of a type, in the order their objects were made.
        internal static IEnumerable<T> FindLive<T>() where T : Object
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (go is T self) yield return self;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is T t && !(c is Behaviour b && !b.enabled)) yield return t;
                }
            }
        }

        static IEnumerable<MonoBehaviour> Ticking()
        {
            behaviours.RemoveAll(b => b.destroyed);
            return behaviours.Where(b => b.enableSent).OrderBy(b => ExecutionOrder(b.GetType())).ToArray();
        }

        static void Run(MonoBehaviour b, string message)
        {
            if (b.destroyed || !b.enableSent) return;
            if (!b.started)
            {
                b.started = true;
                Send(b, "Start");
                if (b.destroyed || !b.enableSent) return;
            }
            Send(b, message);
        }

        static void Raise(Action action)
        {
            if (action == null) return;
            foreach (Action handler in action.GetInvocationList())
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
        }

        // Brings the messages of an object (a GameObject and everything under it, or one
        // behaviour) up to date with whether it is active in the hierarchy and enabled.
        internal static void Refresh(Object obj)
        {
            if (obj is GameObject go) RefreshTree(go);
            else if (obj is MonoBehaviour b) RefreshBehaviour(b);
        }

        static void RefreshTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b) RefreshBehaviour(b);
            }
            foreach (Transform child in go.transform.children.ToArray()) RefreshTree(child.gameObject);
        }

        static void RefreshBehaviour(MonoBehaviour b)
        {
            if (b.destroyed || b.gameObjectValue is null) return;
            if (!b.awoken && b.gameObjectValue.activeInHierarchy)
            {
                b.awoken = true;
                behaviours.Add(b);
                Send(b, "Awake");
                if (b.destroyed) return;
            }
            bool on = b.enabledValue && b.gameObjectValue.activeInHierarchy;
            if (on && !b.enableSent)
            {
                b.enableSent = true;
                Send(b, "OnEnable");
            }
            else if (!on && b.enableSent)
            {
                b.enableSent = false;
                Send(b, "OnDisable");
            }
        }

        internal static void DestroyLater(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void EndOfFrame()
        {
            float now = Time.time;
            List<KeyValuePair<Object, float>> due = pendingDestroys.Where(p => p.Value <= now + 1e-5f).ToList();
            pendingDestroys.RemoveAll(p => p.Value <= now + 1e-5f);
            foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
        }

        /// <summary>
        /// Destroys at once: a GameObject with everything under it (OnDisable on all, then
        /// OnDestroy), a component (not a Transform), or any other object (a ScriptableObject gets
        /// OnDisable and OnDestroy). The destroyed objects then compare equal to null.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                Gather(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour b && b.enableSent)
                        {
                            b.enableSent = false;
                            Send(b, "OnDisable");
                        }
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour b && b.awoken && !b.destroyed) Send(b, "OnDestroy");
                    }
                }
                go.transform.SetParentQuiet(null, false);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components) c.destroyed = true;
                    g.destroyed = true;
                    objects.Remove(g);
                }
                return;
            }
            if (obj is Transform) return;
            if (obj is Component component)
            {
                if (component is MonoBehaviour b)
                {
                    if (b.enableSent)
                    {
                        b.enableSent = false;
                        Send(b, "OnDisable");
                    }
                    if (b.awoken) Send(b, "OnDestroy");
                }
                component.destroyed = true;
                component.gameObjectValue?.components.Remove(component);
                return;
            }
            if (obj is ScriptableObject)
            {
                Send(obj, "OnDisable");
                Send(obj, "OnDestroy");
            }
            obj.destroyed = true;
        }

        static void Gather(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.children.ToArray()) Gather(child.gameObject, into);
        }

        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();

        /// <summary>Sends a Unity message (a parameterless method of that name) to the object, if its class has one.</summary>
        internal static void Send(Object target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null) return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            if (!messages.TryGetValue(type, out Dictionary<string, MethodInfo> byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                messages[type] = byName;
            }
            if (byName.TryGetValue(message, out MethodInfo method)) return method;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null) break;
            }
            byName[message] = method;
            return method;
        }

        static int ExecutionOrder(Type type)
        {
            if (orders.TryGetValue(type, out int order)) return order;
            var attribute = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder), true);
            order = attribute?.order ?? 0;
            orders[type] = order;
            return order;
        }

        static void Report(Exception e)
        {
            Debug.LogException(e);
        }
    }
}
