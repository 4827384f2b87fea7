// Stand-in for Unity's UnityEngine.Material: the members the mod calls, not the real library.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Stores its shader and properties and reads them back; nothing is drawn. It has a property
    /// once one of that name is set (a placeholder has none); one never set reads as its default.
    /// color is "_Color" and mainTexture "_MainTex", as in Unity. Every real material has a
    /// shader, so a placeholder one carries a blank shader.
    /// </summary>
    public partial class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        internal Material()
        {
            shader = new Shader();
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            vectors = new Dictionary<string, Vector4>(source.vectors);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Shader shader { get; set; }

        public int renderQueue { get; set; } = 2000;

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public bool HasProperty(string name) => colors.ContainsKey(name) || floats.ContainsKey(name) || vectors.ContainsKey(name) || textures.ContainsKey(name);

        public void SetColor(string name, Color value) => colors[name] = value;

        public Color GetColor(string name) => colors.TryGetValue(name, out Color value) ? value : default;

        public void SetFloat(string name, float value) => floats[name] = value;

        public void SetVector(string name, Vector4 value) => vectors[name] = value;

        public void SetTexture(string name, Texture value) => textures[name] = value;

        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture value) ? value : null;
    }
}
