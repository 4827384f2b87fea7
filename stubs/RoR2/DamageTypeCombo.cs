// Stand-in for the game (RoR2)'s RoR2.DamageTypeCombo: the members the mod calls, not the real library.
using RoR2;

namespace RoR2
{
    /// <summary>
    /// A hit's damage flags and skill slot, plus the R2API modded damage types marked on it
    /// (a bit per reserved type; see R2API.DamageAPI). Copies carry the marks along.
    /// </summary>
    public partial struct DamageTypeCombo
    {
        public DamageSource damageSource;
        public DamageType damageType;
        internal ulong moddedDamageTypes;

        private DamageTypeCombo(DamageType damageType, DamageSource damageSource)
        {
            this.damageType = damageType;
            this.damageSource = damageSource;
            moddedDamageTypes = 0;
        }

        public static DamageTypeCombo operator |(DamageTypeCombo combo, DamageType damageType)
        {
            combo.damageType |= damageType;
            return combo;
        }

        public static implicit operator DamageTypeCombo(DamageType damageType) => new DamageTypeCombo(damageType, DamageSource.NoneSpecified);

        public static DamageTypeCombo Generic => new DamageTypeCombo(DamageType.Generic, DamageSource.NoneSpecified);
        public static DamageTypeCombo GenericPrimary => new DamageTypeCombo(DamageType.Generic, DamageSource.Primary);
        public static DamageTypeCombo GenericSecondary => new DamageTypeCombo(DamageType.Generic, DamageSource.Secondary);
        public static DamageTypeCombo GenericUtility => new DamageTypeCombo(DamageType.Generic, DamageSource.Utility);
        public static DamageTypeCombo GenericSpecial => new DamageTypeCombo(DamageType.Generic, DamageSource.Special);
    }
}
