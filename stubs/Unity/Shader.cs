// Stand-in for Unity's UnityEngine.Shader: the members the mod calls, not the real library.
using System.Collections.Generic;

namespace UnityEngine
{
    // A named shader; property names get stable ids.
    public partial class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        internal Shader()
        {
        }

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
            {
                id = ids.Count + 1;
                ids[name] = id;
            }
            return id;
        }
    }
}
