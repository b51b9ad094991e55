/*
 * Packs and splits the 16-bit halves of a 32-bit value.
 */
namespace GarriVel.CommandCenter {
    internal class MathUtils {
        public static int MakeLong(short lowPart, short highPart) {
            // The low half is widened as unsigned, so low -1 and high 1 give 0x0001FFFF.
            return (int)(ushort)lowPart | (int)highPart << 16;
        }

        public static short HiWord(int dword) {
            return (short)(dword >> 16);
        }

        public static short LoWord(int dword) {
            return (short)dword;
        }
    }
}
