// Stand-in for R2API's R2API.DamageAPI: the members the mod calls, not the real library.
using System;
using RoR2;
using R2API;

namespace R2API
{
    /// <summary>
    /// Modded damage types: each ReserveDamageType gives a new one (up to 64). A mark added to an
    /// attack goes into its damageType, so every DamageInfo the attack's hits make carries it.
    /// </summary>
    public static partial class DamageAPI
    {
        private static int reserved;

        public static ModdedDamageType ReserveDamageType()
        {
            if (reserved >= 64) throw new InvalidOperationException("No modded damage types left.");
            return (ModdedDamageType)reserved++;
        }

        public static void AddModdedDamageType(this BlastAttack blastAttack, ModdedDamageType t) => AddModdedDamageType(ref blastAttack.damageType, t);

        public static void AddModdedDamageType(this BulletAttack bulletAttack, ModdedDamageType t) => AddModdedDamageType(ref bulletAttack.damageType, t);

        public static void AddModdedDamageType(this OverlapAttack overlapAttack, ModdedDamageType t) => AddModdedDamageType(ref overlapAttack.damageType, t);

        public static void AddModdedDamageType(ref DamageTypeCombo combo, ModdedDamageType t)
        {
            combo.moddedDamageTypes |= 1UL << (int)t;
        }

        public static bool HasModdedDamageType(this DamageInfo damageInfo, ModdedDamageType t) => HasModdedDamageType(damageInfo.damageType, t);

        private static bool HasModdedDamageType(DamageTypeCombo combo, ModdedDamageType t)
        {
            return (combo.moddedDamageTypes & (1UL << (int)t)) != 0;
        }

        public enum ModdedDamageType
        {
        }
    }
}
