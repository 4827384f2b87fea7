// Stand-in for the KizunaMod framework's KizunaMarks: damage tags for combo blasts, not the real framework.
using R2API;
using RoR2;

namespace KizunaMod
{
    /// <summary>Tags on combo attacks that Kizuna's damage handling acts on.</summary>
    public static partial class KizunaMarks
    {
        /// <summary>Victims of an attack with this tag stay stunned longer.</summary>
        public static DamageAPI.ModdedDamageType longStun = DamageAPI.ReserveDamageType();

        public static void Mark(BlastAttack attack, DamageAPI.ModdedDamageType type)
        {
            attack.AddModdedDamageType(type);
        }
    }
}
