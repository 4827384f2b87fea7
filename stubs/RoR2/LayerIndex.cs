// Stand-in for the game (RoR2)'s RoR2.LayerIndex: the layers the mod names, not the real library.
using UnityEngine;

namespace RoR2
{
    public partial class LayerIndex
    {
        public int intVal;
        public LayerMask mask { get; set; }

        // The world's ground (y = 0 in the stand-in physics) answers masks that hold layer 11.
        public static LayerIndex world = Of(11);
        // The bodies' own capsules, which block other bodies' motors (CharacterMotor).
        internal static LayerIndex body = Of(8);
        public static LayerIndex entityPrecise = Of(10);
        public static LayerIndex ragdoll = Of(13);
        public static LayerIndex projectile = Of(14);

        static LayerIndex Of(int layer)
        {
            return new LayerIndex { intVal = layer, mask = 1 << layer };
        }
    }
}
