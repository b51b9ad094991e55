/*
 * Reads and writes the three ThermalControls settings, kept as DWORD values under one per-user
 * registry key. The writer stores booleans as 1 or 0, and the reader turns them back by testing
 * for non-zero.
 */
using Microsoft.Win32;

namespace GarriVel.ThermalControls.Tools.Classes
{
    /// <summary>
    /// Reads the settings from HKEY_CURRENT_USER\Software\GarriVel\CommandCenter\ThermalControls;
    /// a missing value reads as its default (1 second, Celsius, start with Windows).
    /// </summary>
    public class SettingsRegistryDataReader
    {
        public const string KeyPath = @"Software\GarriVel\CommandCenter\ThermalControls";

        public SettingsRegistryData Read()
        {
            // CreateSubKey opens the key or creates it, so even a read on a new profile leaves the
            // key in place.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                return new SettingsRegistryData
                {
                    PollingInterval = (int)key.GetValue("PollingInterval", 1),
                    TemperatureInCelsius = (int)key.GetValue("TemperatureInCelsius", 1) != 0,
                    ManualStartup = (int)key.GetValue("ManualStartup", 0) != 0
                };
            }
        }
    }

    public class SettingsRegistryDataWriter
    {
        public void Write(SettingsRegistryData data)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsRegistryDataReader.KeyPath))
            {
                // The kind is given as DWord so the reader's int casts always find an int.
                key.SetValue("PollingInterval", data.PollingInterval, RegistryValueKind.DWord);
                key.SetValue("TemperatureInCelsius", data.TemperatureInCelsius ? 1 : 0, RegistryValueKind.DWord);
                key.SetValue("ManualStartup", data.ManualStartup ? 1 : 0, RegistryValueKind.DWord);
            }
        }
    }
}
