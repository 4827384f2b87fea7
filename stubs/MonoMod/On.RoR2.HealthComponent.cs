// Stand-in for MonoMod's On.* hooks's On.RoR2.HealthComponent: the members the mod calls, not the real library.
using RoR2;

namespace On.RoR2
{
    public partial class HealthComponent
    {
        // The last hook added runs first; each gets the next one (in the end the game's own process) as orig.
        public static event hook_TakeDamageProcess TakeDamageProcess;

        public delegate void hook_TakeDamageProcess(orig_TakeDamageProcess orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);

        public delegate void orig_TakeDamageProcess(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);

        internal static void RunTakeDamageProcess(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo, orig_TakeDamageProcess original)
        {
            orig_TakeDamageProcess call = original;
            if (TakeDamageProcess != null)
            {
                foreach (hook_TakeDamageProcess hook in TakeDamageProcess.GetInvocationList())
                {
                    orig_TakeDamageProcess inner = call;
                    call = (s, d) => hook(inner, s, d);
                }
            }
            call(self, damageInfo);
        }
    }
}
