/*
 * Registers three hidden buffs through Content.CreateAndAddBuff with no icon; slowedBuff and
 * breathingBuff share one light blue, while heatBuff is orange and passes true as its fourth
 * argument.
 */
using SasukeShippudenMod.Modules;
using RoR2;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden
{
    public static class SasukeBuffs
    {
        public static BuffDef slowedBuff;
        public static BuffDef breathingBuff;
        public static BuffDef heatBuff;

        public static void Init(AssetBundle assetBundle)
        {
            Color blue = new Color(0.55f, 0.75f, 1f);

            slowedBuff = Content.CreateAndAddBuff("SasukeShippudenSlowed",
                null,
                blue,
                false,
                false);
            // isHidden keeps the buff out of the on-screen buff display.
            slowedBuff.isHidden = true;

            breathingBuff = Content.CreateAndAddBuff("SasukeShippudenBreathing",
                null,
                blue,
                false,
                false);
            breathingBuff.isHidden = true;
            
            heatBuff = Content.CreateAndAddBuff("SasukeShippudenHeat",
                null,
                new Color(1f, 0.5f, 0.15f),
                true,
                false);
            heatBuff.isHidden = true;
        }
    }
}
