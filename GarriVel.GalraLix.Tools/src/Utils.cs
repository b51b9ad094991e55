using System;
using System.Globalization;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// Conversions shared by the lighting programs.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// Reads a hexadecimal text such as "4000" or "0x8000"; an empty text is 0.
        /// </summary>
        public static int ConvertHexToInt(string hex)
        {
            if (string.IsNullOrEmpty(hex))
                return 0;
            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                hex = hex.Substring(2);
            return int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Splits an ARGB colour text ("FF3A7BC9" or "#FF3A7BC9"; six digits mean opaque) into
        /// its channels.
        /// </summary>
        public static void GetColorComponents(string color, out byte a, out byte r, out byte g, out byte b)
        {
            color = color.TrimStart('#');
            if (color.Length == 6)
                color = "FF" + color;
            var argb = uint.Parse(color, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            a = (byte)(argb >> 24);
            r = (byte)(argb >> 16);
            g = (byte)(argb >> 8);
            b = (byte)argb;
        }
    }
}
