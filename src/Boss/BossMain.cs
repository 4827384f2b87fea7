/*
 * An empty subclass that behaves exactly like GenericCharacterMain.
 */
using EntityStates;
using KinematicCharacterController;
using RoR2;
using SasukeShippudenMod.Survivors.SasukeShippuden.Components;
using UnityEngine;

namespace SasukeShippudenMod.Survivors.SasukeShippuden.Boss
{
    public class BossMain : GenericCharacterMain
    {
    }
}
