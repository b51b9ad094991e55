/*
 * Identifies the Windows version through the kernel32 GetVersionEx call, and the board platform
 * through BIOS values read with a RegistryService. Both properties work the answer out again on
 * every read and keep nothing. When the answer is unsupported or unknown, they return the first
 * enum value instead of throwing.
 */
using System;
using System.Runtime.InteropServices;
using GarriVel.Tools.Classes;
using Microsoft.Win32;

namespace GarriVel.Tools
{
    public enum OS
    {
        NotSupported,
        WindowsVista,
        Windows7
    }

    public enum Platform
    {
        Unknown,
        Clevo_Plat,
        MONTBLANC_Plat
    }

    /// <summary>
    /// The Windows version the programs run on, and the board platform of the machine.
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// GetVersionEx's dwPlatformId for the NT family; any other platform id counts as not
        /// supported.
        /// </summary>
        private const uint VER_PLATFORM_WIN32_NT = 2;

        /// <summary>
        /// A class, not a struct, so it is passed by reference, and [In, Out] copies the filled
        /// fields back. Its sequential layout follows the native structure, with szCSDVersion as an
        /// inline buffer of 128 characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class OSVERSIONINFO
        {
            public UInt32 dwOSVersionInfoSize;
            public UInt32 dwMajorVersion;
            public UInt32 dwMinorVersion;
            public UInt32 dwBuildNumber;
            public UInt32 dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetVersionEx([In, Out] OSVERSIONINFO osvi);

        /// <summary>
        /// Vista is NT 6.0 and Windows 7 is NT 6.1; any other version, or a failed query, is not
        /// supported.
        /// </summary>
        public static OS OS
        {
            get
            {
                OSVERSIONINFO info = new OSVERSIONINFO();
                // GetVersionEx reads this size first to know which structure it was given. A wrong
                // size makes the call fail, and the property then answers NotSupported.
                info.dwOSVersionInfoSize = (uint)Marshal.SizeOf(typeof(OSVERSIONINFO));
                // An exception from the native call, such as a missing entry point, also counts as
                // not supported.
                try
                {
                    if (!GetVersionEx(info) || info.dwPlatformId != VER_PLATFORM_WIN32_NT || info.dwMajorVersion != 6)
                        return OS.NotSupported;
                }
                catch
                {
                    return OS.NotSupported;
                }
                // By this point the major version is already 6: version 6.1 gives Windows7, and
                // 6.2 falls to default and gives NotSupported.
                switch (info.dwMinorVersion)
                {
                    case 0:
                        return OS.WindowsVista;
                    case 1:
                        return OS.Windows7;
                    default:
                        return OS.NotSupported;
                }
            }
        }

        /// <summary>
        /// Taken from the base board the BIOS reports: a Clevo board, or a Montblanc board.
        /// </summary>
        public static Platform Platform
        {
            get
            {
                RegistryService bios = ObjectFactory.NewRegistryService(false, Registry.LocalMachine, "Hardware", "Description\\System\\BIOS");
                // Convert.ToString turns a null into an empty string, so a missing value never
                // throws here. Upper-casing makes the match ignore case: "Clevo Co." contains
                // CLEVO.
                string manufacturer = Convert.ToString(bios.GetRegistryValue("BaseBoardManufacturer", "")).ToUpper();
                string product = Convert.ToString(bios.GetRegistryValue("BaseBoardProduct", "")).ToUpper();
                // The manufacturer is tested first, so a Clevo board whose product name also
                // contains MONTBLANC is reported as Clevo_Plat.
                if (manufacturer.Contains("CLEVO"))
                    return Platform.Clevo_Plat;
                if (product.Contains("MONTBLANC"))
                    return Platform.MONTBLANC_Plat;
                return Platform.Unknown;
            }
        }
    }
}
