// Stand-in for Unity's UnityEngine.Rigidbody: the members the mod calls, not the real library.

namespace UnityEngine
{
    // Not simulated: velocity is stored; MovePosition moves the object at once.
    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        public void MovePosition(Vector3 position) => transform.position = position;
    }
}
