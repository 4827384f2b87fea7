// Stand-in for the game (RoR2)'s RoR2.NetworkStateMachine: the body's state machines kept in step over the network, not the real library.
using UnityEngine;

namespace RoR2
{
    // Inert here (the local player hosts): only the list of the body's machines is kept.
    public class NetworkStateMachine : MonoBehaviour
    {
        public EntityStateMachine[] stateMachines = new EntityStateMachine[0];
    }
}
