using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// Settings shared by the lighting programs. The user's choices are kept under
    /// HKCU\Software\Cyberel\Cyberel GalraLix, where the controller and the editor read them back.
    /// </summary>
    public static class ApplicationSettings
    {
        public const string ProductKey = @"Software\Cyberel\Cyberel GalraLix";

        public static string ProductName
        {
            get { return "Cyberel GalraLix"; }
        }

        /// <summary>
        /// Folder of the running program; the helper programs, the controller and the help file
        /// stand beside it.
        /// </summary>
        public static string StartupPath
        {
            get
            {
                var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                return Path.GetDirectoryName(assembly.Location);
            }
        }

        public static string ControllerFullName
        {
            get { return Path.Combine(StartupPath, "GarriVel.GalraLix.Controller.exe"); }
        }

        /// <summary>
        /// Assembly holding the per-model layout data (LED structure, device data of a theme).
        /// </summary>
        public static string DllResourceFileName
        {
            get { return "CyberelGalraLixModelResources"; }
        }

        public static string MyDocumentsPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments); }
        }

        public static bool Is64BitsOS
        {
            get { return Environment.Is64BitOperatingSystem; }
        }

        public static bool IsInDesignMode
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }

        /// <summary>
        /// The culture named by the "Language" value, or the system's UI culture when none is set.
        /// </summary>
        public static CultureInfo CurrentUICulture
        {
            get
            {
                var language = (string)readValue("Language", "");
                try
                {
                    return language.Length > 0 ? new CultureInfo(language) : CultureInfo.CurrentUICulture;
                }
                catch (ArgumentException)
                {
                    return CultureInfo.CurrentUICulture;
                }
            }
        }

        public static bool Disabled
        {
            get { return readBool("Disabled", false); }
            set { writeValue("Disabled", value ? 1 : 0); }
        }

        public static bool GoDarkModeActive
        {
            get { return readBool("GoDarkModeActive", false); }
            set { writeValue("GoDarkModeActive", value ? 1 : 0); }
        }

        public static bool EnableAPIAccess
        {
            get { return readBool("EnableAPIAccess", true); }
            set { writeValue("EnableAPIAccess", value ? 1 : 0); }
        }

        public static bool IncludeFixedZonesInGoDark
        {
            get { return readBool("IncludeFixedZonesInGoDark", false); }
            set { writeValue("IncludeFixedZonesInGoDark", value ? 1 : 0); }
        }

        public static DimLigths DimLigths
        {
            get { return (DimLigths)Convert.ToInt32(readValue("DimLigths", (int)DimLigths.None)); }
            set { writeValue("DimLigths", (int)value); }
        }

        private static bool readBool(string name, bool defaultValue)
        {
            return Convert.ToInt32(readValue(name, defaultValue ? 1 : 0)) != 0;
        }

        private static object readValue(string name, object defaultValue)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(ProductKey))
            {
                return key == null ? defaultValue : key.GetValue(name, defaultValue);
            }
        }

        private static void writeValue(string name, object value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(ProductKey))
            {
                key.SetValue(name, value);
            }
        }
    }
}
