// Stand-in for BepInEx's RoR2BepInExPack.GameAssetPathsBetter: the members the mod calls, not the real library.

namespace RoR2BepInExPack
{
    public partial class GameAssetPathsBetter
    {
        public partial class RoR2_Base_Common_VFX
        {
            public const string OmniExplosionVFXQuick_prefab = "RoR2/Base/Common/VFX/OmniExplosionVFXQuick.prefab";
        }
        public partial class RoR2_Base_LemurianBruiser
        {
            public const string LemurianBigFireball_prefab = "RoR2/Base/LemurianBruiser/LemurianBigFireball.prefab";
        }
    }
}
