// Stand-in for MonoMod's On.* hooks's On.RoR2.UI.HUD: the members the mod calls, not the real library.
using RoR2.UI;

namespace On.RoR2.UI
{
    public partial class HUD
    {
        public static event hook_Awake Awake;
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.UI.HUD self);
        public delegate void orig_Awake(global::RoR2.UI.HUD self);
    }
}
