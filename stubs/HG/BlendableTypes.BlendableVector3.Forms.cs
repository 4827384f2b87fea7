// Stand-in for HG's BlendableVector3: a value with the weight it blends in at (0 leaves the value beneath), not the real library.
using UnityEngine;

namespace HG.BlendableTypes
{
    public partial struct BlendableVector3
    {
        private Vector3 value;
        private float alpha;

        public static implicit operator BlendableVector3(Vector3 value) => new BlendableVector3 { value = value, alpha = 1f };
    }
}
