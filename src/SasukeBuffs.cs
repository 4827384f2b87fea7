/*
 * Registers three buffs through the content module at startup and keeps them in static fields for
 * other code to apply and check. Each one is marked hidden right after it is created. Heat is the
 * only one created with its first flag set to true.
 */
using RoR2;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public static class SasukeBuffs
    {
        public static BuffDef slowedBuff;
        public static BuffDef breathingBuff;
        public static BuffDef heatBuff;

        public static void Init(UnityEngine.AssetBundle assetBundle)
        {
            var color = new UnityEngine.Color(0.55f, 0.75f, 1f);

            slowedBuff = Modules.Content.CreateAndAddBuff("SasukeShippudenSlowed", null, color, false, false);
            slowedBuff.isHidden = true;

            breathingBuff = Modules.Content.CreateAndAddBuff("SasukeShippudenBreathing", null, color, false, false);
            breathingBuff.isHidden = true;

            heatBuff = Modules.Content.CreateAndAddBuff("SasukeShippudenHeat", null, new UnityEngine.Color(1f, 0.5f, 0.15f), true, false);
            heatBuff.isHidden = true;
        }
    }
}
