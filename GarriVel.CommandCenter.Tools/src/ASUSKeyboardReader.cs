/*
 * Reads a keyboard setting stored as an integer in the local-machine registry, returning 0 when it
 * is unavailable.
 */
using Microsoft.Win32;

namespace GarriVel.CommandCenter.Tools
{
    public class ASUSKeyboardReader : IGalraLixKeyBoardReader
    {
        private string KeyPath = "PowerStatus";
        private string ValueName = "StealthMode";

        public int GetKeyBoardValue()
        {
            object val = RegistryService.GetRegistryValue(Registry.LocalMachine, "Software", @"Cyberel\", "GalraLixKeyboard");
            
            // Null means the key or value was absent or the lookup threw.
            if (val == null)
                return 0;
            return (int)val;
        }
    }
}
