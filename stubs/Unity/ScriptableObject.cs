// Stand-in for Unity's UnityEngine.ScriptableObject: the members the mod calls, not the real library.
using System;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        // A new instance, named after nothing, receiving Awake and OnEnable as in Unity.
        internal static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            World.Send(instance, "Awake");
            World.Send(instance, "OnEnable");
            return instance;
        }
    }
}
