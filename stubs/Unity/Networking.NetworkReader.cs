// Stand-in for Unity's UnityEngine.Networking.NetworkReader: the members the mod calls, not the real library.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    // Reads back, in order, what a NetworkWriter wrote. Nothing here sends a state to another
    // machine, so nothing calls the mod's OnSerialize and OnDeserialize; the pair stays usable.
    public partial class NetworkReader
    {
        readonly BinaryReader reader;

        internal NetworkReader(NetworkWriter writer)
        {
            writer.writer.Flush();
            reader = new BinaryReader(new MemoryStream(((MemoryStream)writer.writer.BaseStream).ToArray()), Encoding.UTF8);
        }

        public bool ReadBoolean() => reader.ReadBoolean();

        public int ReadInt32() => reader.ReadInt32();

        public float ReadSingle() => reader.ReadSingle();

        public string ReadString() => reader.ReadBoolean() ? reader.ReadString() : null;

        public Vector3 ReadVector3() => new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

        // The object of that id, if it still exists.
        public GameObject ReadGameObject()
        {
            int id = reader.ReadInt32();
            if (id == 0) return null;
            foreach (GameObject go in World.objects)
            {
                if (go.GetInstanceID() == id) return go;
            }
            return null;
        }
    }
}
