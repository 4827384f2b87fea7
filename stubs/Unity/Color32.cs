// Stand-in for Unity's UnityEngine.Color32: the members the mod calls, not the real library.
using System;

namespace UnityEngine
{
    // Bytes 0-255; converts to and from Color (0-1) both ways, as in Unity.
    public partial struct Color32
    {
        private byte r;
        private byte g;
        private byte b;
        private byte a;

        private Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

        static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
    }
}
