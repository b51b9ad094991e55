/*
 * Finds the install directory once and caches it. A local machine registry path value wins, with
 * the entry assembly's location as the default, and the directory part of the chosen path is
 * returned.
 */
using System.IO;
using System.Reflection;
using GarriVel.Tools.Classes;
using Microsoft.Win32;

namespace GarriVel.CommandCenter.Tools
{
    public class PathProvider
    {
        private static string commandCenterPath;
        public static string CommandCenterPath
        {
            get
            {
                // A failed lookup returns an empty string, which is cached too. Only a null result
                // makes the next read look it up again.
                return commandCenterPath ?? (commandCenterPath = InitCommandCenterPath());
            }
        }
        private static string InitCommandCenterPath()
        {
            try
            {
                // With no entry assembly, such as under an unmanaged host, the default is an empty
                // string.
                var defaultPath = Assembly.GetEntryAssembly() == null ? "" : Assembly.GetEntryAssembly().Location;
                object applicationPath = ReadPathFromRegistry(defaultPath);
                return Path.GetDirectoryName((string)applicationPath);
            }
            catch {}

            return "";
        }
        private static object ReadPathFromRegistry(object defaultValue) {
            try {
                return ObjectFactory.NewRegistryService(false, Registry.LocalMachine, "Software", "Cyberel\\Command Center").GetRegistryValue("S1_KEY", defaultValue);
            } catch {}
            return defaultValue;
        }
    }
}
