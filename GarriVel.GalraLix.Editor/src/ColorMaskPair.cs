/*
 * Immutable pairing of a color string with a MaskType. Both values are set once in the
 * constructor.
 */
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
    public class ColorMaskPair
    {
        public string Color { get; private set; }
        public MaskType Mask { get; private set; }

        public ColorMaskPair(string color, MaskType mask)
        {
            Color = color;
            Mask = mask;
        }
    }
}
