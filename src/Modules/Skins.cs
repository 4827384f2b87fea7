using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace SasukeShippudenMod.Modules
{
    /// <summary>
    /// Builds skin defs and their icons.
    /// </summary>
    public static class Skins
    {
        /// <summary>
        /// A skin of the model under root: its renderers and materials, the children it shows
        /// (activate) and hides (deactivate), and the unlockable that locks it (null for none).
        /// </summary>
        public static SkinDef CreateSkinDef(string skinName, Sprite skinIcon, CharacterModel.RendererInfo[] defaultRendererInfos, GameObject root,
            GameObject[] activate, GameObject[] deactivate, UnlockableDef unlockableDef)
        {
            List<SkinDef.GameObjectActivation> activations = new List<SkinDef.GameObjectActivation>();
            foreach (GameObject shown in activate)
            {
                activations.Add(new SkinDef.GameObjectActivation { gameObject = shown, shouldActivate = true });
            }
            foreach (GameObject hidden in deactivate)
            {
                activations.Add(new SkinDef.GameObjectActivation { gameObject = hidden, shouldActivate = false });
            }

            SkinDef skinDef = ScriptableObject.CreateInstance<SkinDef>();
            skinDef.name = skinName;
            skinDef.nameToken = skinName;
            skinDef.icon = skinIcon;
            skinDef.unlockableDef = unlockableDef;
            skinDef.rootObject = root;
            // Each skin gets its own copy, so changing one skin's materials leaves the others.
            skinDef.rendererInfos = (CharacterModel.RendererInfo[])defaultRendererInfos.Clone();
            skinDef.gameObjectActivations = activations.ToArray();
            return skinDef;
        }

        /// <summary>
        /// A skin icon in the game's style: a square cut along its diagonals into four triangles,
        /// coloured top, right, bottom and left.
        /// </summary>
        public static Sprite CreateSkinIcon(Color top, Color right, Color bottom, Color left)
        {
            const int size = 128;
            Color[] pixels = new Color[size * size];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    // Offsets from the centre; the larger one tells which triangle the pixel is in.
                    float dx = x - (size - 1) * 0.5f;
                    float dy = y - (size - 1) * 0.5f;
                    Color color = Mathf.Abs(dy) >= Mathf.Abs(dx) ? (dy > 0f ? top : bottom) : (dx > 0f ? right : left);
                    pixels[y * size + x] = color;
                }
            }

            Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
            texture.SetPixels(pixels);
            texture.Apply();
            return Sprite.Create(texture, new Rect(0f, 0f, size, size), new Vector2(0.5f, 0.5f));
        }
    }
}
