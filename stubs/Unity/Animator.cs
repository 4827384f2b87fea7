// Stand-in for Unity's UnityEngine.Animator: the members the mod calls, not the real library.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Stores what is set and reads it back; nothing animates. There is no controller: it has no
    /// layers (GetLayerIndex is -1 unless a stand-in put the name in layerIndices), no states
    /// (HasState is false) and no parameters; the state last crossfaded to on a layer is its
    /// current state.
    /// </summary>
    public partial class Animator : Behaviour
    {
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, int> layerIndices = new Dictionary<string, int>();
        readonly Dictionary<int, string> currentStates = new Dictionary<int, string>();

        public AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];

        public float speed { get; set; } = 1f;

        public void SetFloat(string name, float value) => floats[name] = value;

        public int GetLayerIndex(string layerName) => layerIndices.TryGetValue(layerName, out int index) ? index : -1;

        public bool HasState(int layerIndex, int stateID) => false;

        public bool IsInTransition(int layerIndex) => false;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            currentStates.TryGetValue(layerIndex, out string state);
            return new AnimatorStateInfo(state);
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) => currentStates[layer] = stateName;

        public void PlayInFixedTime(string stateName, int layer, float fixedTime) => currentStates[layer] = stateName;

        public void Play(string stateName, int layer) => currentStates[layer] = stateName;

        // Unity hashes names with CRC32; any stable hash does here.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name ?? "") hash = (hash ^ c) * 16777619;
                return (int)hash;
            }
        }
    }
}
