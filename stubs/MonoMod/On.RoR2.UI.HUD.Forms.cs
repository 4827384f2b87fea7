// Stand-in for MonoMod's On.* hooks's On.RoR2.UI.HUD: running the Awake hooks, not the real library.
namespace On.RoR2.UI
{
    public partial class HUD
    {
        // The last hook added runs first; each gets the next one (in the end the game's own Awake) as orig.
        internal static void RunAwake(global::RoR2.UI.HUD self, orig_Awake original)
        {
            orig_Awake call = original;
            if (Awake != null)
            {
                foreach (hook_Awake hook in Awake.GetInvocationList())
                {
                    orig_Awake inner = call;
                    call = s => hook(inner, s);
                }
            }
            call(self);
        }
    }
}
