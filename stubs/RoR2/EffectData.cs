// Stand-in for the game (RoR2)'s RoR2.EffectData: the members the mod calls, not the real library.
using UnityEngine;
using RoR2;

namespace RoR2
{
    // What an effect is told when spawned. rootObject (or a networked object) is the object it refers to.
    public partial class EffectData
    {
        public EffectData() { }
        public Color32 color;
        public bool genericBool;
        public float genericFloat;
        public uint genericUInt;
        public Vector3 origin;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f;
        public Vector3 start;
        public GameObject rootObject { get; set; }
        // The transform an effect positions or parents itself at.
        internal Transform referencedTransform;
        private GameObject networkedObject;

        public GameObject ResolveNetworkedObjectReference() => networkedObject ? networkedObject : null;

        public void SetNetworkedObjectReference(GameObject networkedObject)
        {
            this.networkedObject = networkedObject;
        }

        internal EffectData Clone() => (EffectData)MemberwiseClone();
    }
}
