// Stand-in for Unity's UnityEngine.Networking.NetworkWriter: the members the mod calls, not the real library.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    // Writes values into a byte buffer that NetworkReader reads back in the same order. A
    // GameObject goes as its instance id (0 for none).
    public partial class NetworkWriter
    {
        internal readonly BinaryWriter writer = new BinaryWriter(new MemoryStream(), Encoding.UTF8);

        public void Write(bool value) => writer.Write(value);

        public void Write(int value) => writer.Write(value);

        public void Write(float value) => writer.Write(value);

        public void Write(string value)
        {
            writer.Write(value != null);
            if (value != null) writer.Write(value);
        }

        public void Write(Vector3 value)
        {
            writer.Write(value.x);
            writer.Write(value.y);
            writer.Write(value.z);
        }

        public void Write(GameObject value) => writer.Write(value ? value.GetInstanceID() : 0);
    }
}
