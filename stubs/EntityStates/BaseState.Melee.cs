// Stand-in for the game's EntityStates.BaseState.AddRecoil: camera recoil, inert here, not the real library.

namespace EntityStates
{
    public partial class BaseState
    {
        protected void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax)
        {
        }
    }
}
