// Stand-in for Unity's UnityEngine.MaterialPropertyBlock: the members the mod calls, not the real library.
using System.Collections.Generic;

namespace UnityEngine
{
    // Per-renderer property overrides, stored by property id (Shader.PropertyToID).
    public partial class MaterialPropertyBlock
    {
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public MaterialPropertyBlock()
        {
        }

        public void SetColor(int nameID, Color value) => colors[nameID] = value;

        public void SetFloat(int nameID, float value) => floats[nameID] = value;
    }
}
