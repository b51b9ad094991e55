/*
 * A test fixture that points native state at a fresh directory and writes machine registry values
 * for a test. Dispose removes the registry values its helpers write and clears one environment
 * variable. It writes under HKEY_LOCAL_MACHINE, so tests that use it need rights to write there.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace GarriVel.Tests.CommandCenterTools
{
    /// <summary>
    /// Sets the registry values and stand-in state a test runs on, and removes what it wrote.
    /// </summary>
    public sealed class Machine : IDisposable
    {
        public readonly string StubDir = TestPaths.NewStubDir();

        public Machine()
        {
            Environment.SetEnvironmentVariable("GARRIVEL_STUB_DIR", StubDir);
            Environment.SetEnvironmentVariable("USER32_WINDOWS", "HCONTROLUSER|HCONTROLUSER;LMWindow|LaunchManager");
        }

        public void Set(RegistryKey root, string path, string name, object value)
        {
            // CreateSubKey opens or creates the path, so Set works on a key that does not exist
            // yet. The value kind follows the .NET type: an int is stored as a DWORD, a string as
            // a string.
            using (RegistryKey key = root.CreateSubKey(path))
                key.SetValue(name, value);
        }

        public void Clear(RegistryKey root, string path, string name)
        {
            // Tolerates a missing key and a missing value, so Dispose can run after any test.
            using (RegistryKey key = root.OpenSubKey(path, true))
                if (key != null)
                    key.DeleteValue(name, false);
        }

        public void BiosVendor(string vendor)
        {
            Set(Registry.LocalMachine, @"Hardware\Description\System\BIOS", "BIOSVendor", vendor);
        }

        /// <summary>The hotkey driver's status as MDDL.dll reports it.</summary>
        public void Driver(int keyboard, int stealth)
        {
            // Writes both numbers separated by a space: Driver(1, 0) writes "1 0".
            File.WriteAllText(Path.Combine(StubDir, "mddl"), keyboard + " " + stealth);
        }

        public string[] PostedMessages()
        {
            string file = Path.Combine(StubDir, "user32-messages");
            // No file means nothing was posted, so an empty array is returned.
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        public void Dispose()
        {
            // Removes these values whether or not the test set them.
            Clear(Registry.LocalMachine, @"Hardware\Description\System\BIOS", "BIOSVendor");
            Clear(Registry.LocalMachine, @"System\PowerStatus", "StealthMode");
            Clear(Registry.LocalMachine, @"Software\Cyberel", "GalraLixKeyboard");
            Environment.SetEnvironmentVariable("CCBIOS_KEYBOARD", null);
        }
    }
}
