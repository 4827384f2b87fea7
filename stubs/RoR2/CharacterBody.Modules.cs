// Stand-in for the game (RoR2)'s RoR2.CharacterBody: the looks the mod's body builder sets (stored data), not the real library.
using UnityEngine;

namespace RoR2
{
    public partial class CharacterBody
    {
        public Texture portraitIcon;
        public Color bodyColor = Color.clear;
        // The game serialises the crosshair under this name; defaultCrosshairPrefab reads it.
        public GameObject _defaultCrosshairPrefab;
    }
}
