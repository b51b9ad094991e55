/*
 * Packs two 16-bit halves into a 32-bit int and splits them back: MakeLong(-1, 1) gives 131071,
 * whose HiWord is 1 and LoWord is -1.
 */
namespace GarriVel.CommandCenter.Domain
{
    public class MathUtils
    {
        public static int MakeLong(short lowPart, short highPart)
        {
            return (int)(((ushort)lowPart) | (uint)(highPart << 16));
        }

        public static short HiWord(int dword)
        {
            return (short)(dword >> 16);
        }

        public static short LoWord(int dword)
        {
            return (short)dword;
        }
    }
}
