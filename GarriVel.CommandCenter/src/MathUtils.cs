using System;
using System.Linq;

namespace GarriVel.CommandCenter
{
    /// <summary>
    /// Math auxiliar Utilities library, command to perform some specific operations with numbers
    /// </summary>
    class MathUtils
    {
        public MathUtils()
        {
        }

        /// <summary>
        /// Retrieves a 32-bit value (long) by concatenating the specified values.
        /// </summary>
        /// <param name="lowPart">The low-order 16-bit value of the 32-bit signed value.</param>
        /// <param name="highPart">The high-order 16-bit value of the 32-bit signed value.</param>
        /// <returns></returns>
        public static int MakeLong(short lowPart, short highPart)
        {
            // The low part is cast to ushort first so its sign bit cannot spill into the high
            // half; e.g. lowPart -1, highPart 1 gives 0x0001FFFF = 131071.
            return ((int)(((ushort)lowPart) | (uint)(highPart << 16)));
        }

        /// <summary>
        /// Retrieves the high-order word from the specified 32-bit value.
        /// </summary>
        /// <param name="dword">The dword</param>
        /// <returns></returns>
        public static short HiWord(int dword)
        {
            // The arithmetic shift keeps the sign and the cast keeps 16 bits; e.g. 0x0001FFFF
            // gives 1.
            return ((short)(dword >> 16));
        }

        /// <summary>
        /// Retrieves the low-order word from the specified value.
        /// </summary>
        /// <param name="dword">The dword.</param>
        /// <returns></returns>
        public static short LoWord(int dword)
        {
            // The cast keeps only the low 16 bits as a signed value; e.g. 0x0001FFFF gives -1.
            return ((short)dword);
        }

      }
}
