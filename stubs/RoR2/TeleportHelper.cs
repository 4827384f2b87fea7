// Stand-in for the game (RoR2)'s RoR2.TeleportHelper: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    public partial class TeleportHelper
    {
        // Puts the body's feet at targetFootPosition and stops it.
        public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition, bool forceOutOfVehicle = false)
        {
            if (!body) return;
            Vector3 position = targetFootPosition + (body.transform.position - body.footPosition);
            CharacterMotor motor = body.characterMotor;
            if (!motor)
            {
                body.transform.position = position;
                return;
            }
            motor.Motor.SetPosition(position);
            motor.velocity = Vector3.zero;
        }
    }
}
