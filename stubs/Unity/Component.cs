// Stand-in for Unity's UnityEngine.Component: the members the mod calls, not the real library.

namespace UnityEngine
{
    // A component belongs to one GameObject; its searches are its GameObject's.
    public partial class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject => gameObjectValue;

        public Transform transform => gameObjectValue?.transform;

        // A component's name is its GameObject's, as in Unity.
        public override string name
        {
            get => gameObjectValue is null ? base.name : gameObjectValue.name;
            set
            {
                if (gameObjectValue is null) base.name = value;
                else gameObjectValue.name = value;
            }
        }

        public T GetComponent<T>() => gameObjectValue.GetComponent<T>();

        public T[] GetComponents<T>() => gameObjectValue.GetComponents<T>();

        public T GetComponentInChildren<T>() => gameObjectValue.GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => gameObjectValue.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => gameObjectValue.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectValue.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => gameObjectValue.GetComponentInParent<T>(false);
    }
}
