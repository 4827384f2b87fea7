using RoR2;
using UnityEngine;

namespace SasukeShippudenMod.Modules
{
    /// <summary>
    /// Materials drawn with the game's own character shader.
    /// </summary>
    public static class Materials
    {
        // A plain material on the game's standard shader. Materials built in code copy it.
        public static Material standardMaterial = new Material(LegacyResourcesAPI.Load<Shader>("Shaders/Deferred/HGStandard"));

        /// <summary>
        /// A material from the bundle, moved onto the game's shader. Unity's standard shader
        /// names its normal map and glow differently; colour and main texture keep their names.
        /// </summary>
        public static Material LoadMaterial(AssetBundle assetBundle, string materialName)
        {
            Material material = assetBundle.LoadAsset<Material>(materialName);
            if (!material)
            {
                Log.ErrorAssetBundle(materialName, assetBundle.name);
                return null;
            }

            Texture normalMap = material.GetTexture("_BumpMap");
            Texture emissionMap = material.GetTexture("_EmissionMap");
            Color emissionColor = material.GetColor("_EmissionColor");

            material.shader = standardMaterial.shader;
            material.SetTexture("_NormalTex", normalMap);
            material.SetTexture("_EmTex", emissionMap);
            material.SetColor("_EmColor", emissionColor);
            return material;
        }

        // The glow: its colour, and how strongly it shines.
        public static void SetEmission(Material material, float emission, Color emissionColor)
        {
            material.SetColor("_EmColor", emissionColor);
            material.SetFloat("_EmPower", emission);
        }

        // With culling off (false) both faces are drawn.
        public static void SetCull(Material material, bool cull)
        {
            // The shader's _Cull is a UnityEngine.Rendering.CullMode: 0 Off, 2 Back.
            material.SetFloat("_Cull", cull ? 2f : 0f);
        }
    }
}
