// Stand-in for HG's BlendableFloat: a value with the weight it blends in at (0 leaves the value beneath), not the real library.
namespace HG.BlendableTypes
{
    public partial struct BlendableFloat
    {
        private float value;
        private float alpha;

        public static implicit operator BlendableFloat(float value) => new BlendableFloat { value = value, alpha = 1f };
    }
}
