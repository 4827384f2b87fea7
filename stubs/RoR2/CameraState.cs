// Stand-in for the game (RoR2)'s RoR2.CameraState: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    public partial struct CameraState
    {
        public float fov;
        public Vector3 position;
        public Quaternion rotation;
    }
}
