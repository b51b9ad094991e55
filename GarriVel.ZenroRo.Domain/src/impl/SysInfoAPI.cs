using System.IO;
using System.Reflection;

namespace GarriVel.ZenroRo.Domain.impl
{
    /// <summary>
    /// GarriVel.Tools.OS, for the domain's callers.
    /// </summary>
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

        /// <summary>
        /// The computer's model, as the system's registry names it.
        /// </summary>
        public static string PCModel
        {
            get { return GarriVel.CommandCenter.Tools.Classes.ObjectFactory.NewModelProvider().FromRegistry; }
        }

        /// <summary>
        /// The Windows version as GarriVel.Tools reads it; both enums name the same versions.
        /// </summary>
        public static OS OS
        {
            get { return (OS)GarriVel.Tools.SystemInfo.OS; }
        }
    }
}
