// Stand-in for MonoMod's On.* hooks's On.RoR2.Projectile.ProjectileExplosion: the members the mod calls, not the real library.
using RoR2.Projectile;

namespace On.RoR2.Projectile
{
    public partial class ProjectileExplosion
    {
        // The last hook added runs first; each gets the next one (in the end the game's own detonation) as orig.
        public static event hook_DetonateServer DetonateServer;

        public delegate void hook_DetonateServer(orig_DetonateServer orig, global::RoR2.Projectile.ProjectileExplosion self);

        public delegate void orig_DetonateServer(global::RoR2.Projectile.ProjectileExplosion self);

        internal static void RunDetonateServer(global::RoR2.Projectile.ProjectileExplosion self, orig_DetonateServer original)
        {
            orig_DetonateServer call = original;
            if (DetonateServer != null)
            {
                foreach (hook_DetonateServer hook in DetonateServer.GetInvocationList())
                {
                    orig_DetonateServer inner = call;
                    call = s => hook(inner, s);
                }
            }
            call(self);
        }
    }
}
