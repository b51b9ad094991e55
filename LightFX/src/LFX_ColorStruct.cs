namespace LightFX
{
    /// <summary>
    /// A light's colour: alpha (brightness) and red, green, blue.
    /// </summary>
    public struct LFX_ColorStruct
    {
        public byte Alpha;
        public byte Red;
        public byte Green;
        public byte Blue;

        public LFX_ColorStruct(byte alpha, byte red, byte green, byte blue)
        {
            Alpha = alpha;
            Red = red;
            Green = green;
            Blue = blue;
        }
    }
}
