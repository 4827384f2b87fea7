// Stand-in for the game (RoR2)'s RoR2.BuffDef: the members the mod calls, not the real library.
using UnityEngine;

namespace RoR2
{
    // A buff kind; BuffCatalog gives it its index when the content is loaded.
    public partial class BuffDef : ScriptableObject
    {
        public Color buffColor = Color.white;
        public bool canStack;
        public bool isDebuff;
        public bool isHidden;
        public Sprite iconSprite;

        public BuffIndex buffIndex { get; set; } = BuffIndex.None;
    }
}
