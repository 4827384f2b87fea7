// Stand-in for the game (RoR2)'s RoR2.CharacterGravityParameters: the members the mod calls, not the real library.
using RoR2;

namespace RoR2
{
    public partial struct CharacterGravityParameters
    {
        public int channeledAntiGravityGranterCount;
    }
}
