// Stand-in for the game (RoR2)'s RoR2.ExpansionManagement.ExpansionDef: the members the mod calls, not the real library.
using UnityEngine;
using RoR2.ExpansionManagement;

namespace RoR2.ExpansionManagement
{
    public partial class ExpansionDef : global::UnityEngine.ScriptableObject
    {
    }
}
