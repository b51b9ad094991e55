/*
 * Reads the stealth-mode flag as an integer from the local-machine registry through
 * RegistryService, returning 0 when it is absent.
 */
using Microsoft.Win32;

namespace GarriVel.CommandCenter.Tools
{
    public class ASUSStealthModeReader : IStealthModeReader
    {
        public int GetStealthMode()
        {
            object val = RegistryService.GetRegistryValue(Registry.LocalMachine, "System", @"PowerStatus\", "StealthMode");
            if (val == null)
                return 0;
            return (int)val;
        }
    }
}
