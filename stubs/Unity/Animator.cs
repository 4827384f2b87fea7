// Stand-in for Unity's UnityEngine.Animator: the members the mod calls, not the real library.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Stores what is set and reads it back; nothing animates. Its controller is a placeholder
    /// (the art is blank): it answers every layer asked for (GetLayerIndex gives each new name the
    /// next index), has every state (HasState is true) and lists no parameters. It records what
    /// plays: the state last played or crossfaded to on a layer is that layer's current state
    /// (<see cref="playing"/>, by layer name).
    /// </summary>
    public partial class Animator : Behaviour
    {
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> layerIndices = new Dictionary<string, int>();
        readonly Dictionary<int, string> currentStates = new Dictionary<int, string>();

        // Host view: each layer that has played something, by name, with its current state.
        public IEnumerable<KeyValuePair<string, string>> playing =>
            layerIndices.Where(layer => currentStates.ContainsKey(layer.Value))
                .Select(layer => new KeyValuePair<string, string>(layer.Key, currentStates[layer.Value]));

        public AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];

        public float speed { get; set; } = 1f;

        public void SetFloat(string name, float value) => floats[name] = value;

        public int GetLayerIndex(string layerName)
        {
            if (!layerIndices.TryGetValue(layerName, out int index))
            {
                index = layerIndices.Count;
                layerIndices[layerName] = index;
            }
            return index;
        }

        public bool HasState(int layerIndex, int stateID) => true;

        public bool IsInTransition(int layerIndex) => false;

        // Crossfades end at once, so no layer has a next state.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(null);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            currentStates.TryGetValue(layerIndex, out string state);
            return new AnimatorStateInfo(state);
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) => currentStates[layer] = stateName;

        internal void PlayInFixedTime(string stateName, int layer, float fixedTime) => currentStates[layer] = stateName;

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
