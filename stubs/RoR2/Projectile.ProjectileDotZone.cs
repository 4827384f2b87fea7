// Stand-in for the game (RoR2)'s RoR2.Projectile.ProjectileDotZone: the members the mod calls, not the real library.
using UnityEngine;
using RoR2.Projectile;

namespace RoR2.Projectile
{
    // A lingering damage zone; the mod only removes it from the prefabs it clones.
    public partial class ProjectileDotZone : global::UnityEngine.MonoBehaviour
    {
    }
}
