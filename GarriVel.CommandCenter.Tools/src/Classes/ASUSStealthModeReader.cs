/*
 * Reads the stealth mode as an int from a local machine registry value through the shared registry
 * service.
 */
using Microsoft.Win32;

using GarriVel.Tools.Classes;

namespace GarriVel.CommandCenter.Tools.Classes {
    public class ASUSStealthModeReader : IStealthModeReader {
        public int GetStealthMode() {
            try {
                object mode = GarriVel.Tools.Classes.ObjectFactory.NewRegistryService(false, Registry.LocalMachine, "System", "PowerStatus\\").GetRegistryValue("StealthMode");
                // A missing value gives 0. A non-int value fails the cast, and that failure is
                // caught as 0.
                return mode != null ? (int) mode : 0;
            } catch {
                return 0;
            }
        }
    }
}
