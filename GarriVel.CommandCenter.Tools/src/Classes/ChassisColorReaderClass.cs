/*
 * Finds the chassis color name. It tries a string value under the local machine registry first and
 * falls back to the board read, which returns an empty string. Callers therefore get an empty
 * string whenever no color is known.
 */
using System;
using Microsoft.Win32;

namespace GarriVel.CommandCenter.Tools.Classes
{
    public class ChassisColorReaderClass : ChassisColorReader
    {
        public string ReadChassisColor()
        {
            string color = ReadChassisColorFromRegistry();
            if (string.IsNullOrEmpty(color))
            {
                return ReadChassisColorFromBoard();
            }
            return color;
        }

        public string ReadChassisColorFromBoard()
        {
            return String.Empty;
        }

        public virtual string ReadChassisColorFromRegistry()
        {
            try
            {
                using (RegistryKey systemKey = Registry.LocalMachine.OpenSubKey(@"Software\Cyberel\System", false))
                {
                    if (systemKey == null)
                        return String.Empty;
                    // A missing value casts to null, which ReadChassisColor handles the same way
                    // as empty. A non-string value throws, and that is caught as an empty string.
                    return (string)systemKey.GetValue("ChassisColor");
                }
            }
            catch
            {
                return String.Empty;
            }
        }
    }
}
