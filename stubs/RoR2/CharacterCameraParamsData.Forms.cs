// Stand-in for the game (RoR2)'s RoR2.CharacterCameraParamsData: the camera values an override sets, not the real library.
using HG.BlendableTypes;

namespace RoR2
{
    public partial struct CharacterCameraParamsData
    {
        public BlendableVector3 idealLocalCameraPos;
        public BlendableFloat pivotVerticalOffset;
    }
}
