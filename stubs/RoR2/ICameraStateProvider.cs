// Stand-in for the game (RoR2)'s RoR2.ICameraStateProvider: the members the mod calls, not the real library.

namespace RoR2
{
    // What takes over a camera rig: where the camera is, and what the player may still do.
    public interface ICameraStateProvider
    {
        void GetCameraState(CameraRigController cameraRigController, ref CameraState cameraState);
        bool IsUserLookAllowed(CameraRigController cameraRigController);
        bool IsUserControlAllowed(CameraRigController cameraRigController);
        bool IsHudAllowed(CameraRigController cameraRigController);
    }
}
