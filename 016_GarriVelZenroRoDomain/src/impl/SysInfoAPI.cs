using System;
using System.IO;
using System.Reflection;

namespace GarriVel.ZenroRo.Domain.impl
{
    public enum OS
    {
        NotSupported,
        WindowsVista,
        Windows7
    }

    public class SysInfoAPI
    {
        /// <summary>
        /// Folder of the domain assembly, where settings.xml lies.
        /// </summary>
        public static string AssemblyPath
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }

        public static OS OS
        {
            get
            {
                OperatingSystem os = Environment.OSVersion;
                if (os.Platform != PlatformID.Win32NT || os.Version.Major != 6)
                    return OS.NotSupported;
                return os.Version.Minor == 0 ? OS.WindowsVista : os.Version.Minor == 1 ? OS.Windows7 : OS.NotSupported;
            }
        }
    }
}
