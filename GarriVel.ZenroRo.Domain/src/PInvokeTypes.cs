/*
 * Mirrors native power management types for interop: the enumeration modes of PowerEnumerate,
 * registry value types, and SYSTEM_POWER_CAPABILITIES with its battery reporting scale. Empty enum
 * types for another native library are declared alongside.
 */
using System.Runtime.InteropServices;

namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// What PowerEnumerate walks: the schemes, the subgroups of a scheme, or the settings of a
    /// subgroup (POWER_DATA_ACCESSOR of powrprof.h).
    /// </summary>
    public enum POWER_DATA_ACCESSOR
    {
        ACCESS_SCHEME = 16,
        ACCESS_SUBGROUP = 17,
        ACCESS_INDIVIDUAL_SETTING = 18
    }

    /// <summary>
    /// Registry value types of a possible value (winnt.h).
    /// </summary>
    public enum REG_VALUE_TYPE
    {
        /// <summary>
        /// Each member's number equals the matching REG_ constant in winnt.h.
        /// </summary>
        REG_NONE = 0,
        REG_SZ = 1,
        REG_EXPAND_SZ = 2,
        REG_BINARY = 3,
        REG_DWORD = 4
    }

    /// <summary>
    /// A C# struct has sequential layout by default, so these two 32-bit fields keep their native
    /// order inside BatteryScale.
    /// </summary>
    public struct BATTERY_REPORTING_SCALE
    {
        public uint Granularity;
        public uint Capacity;
    }

    /// <summary>
    /// SYSTEM_POWER_CAPABILITIES of winnt.h; BOOLEAN fields are one byte.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEM_POWER_CAPABILITIES
    {
        /// <summary>
        /// U1 matters because the default bool marshalling takes four bytes and would shift every
        /// later field.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)] public bool PowerButtonPresent;
        [MarshalAs(UnmanagedType.U1)] public bool SleepButtonPresent;
        [MarshalAs(UnmanagedType.U1)] public bool LidPresent;
        [MarshalAs(UnmanagedType.U1)] public bool SystemS1;
        [MarshalAs(UnmanagedType.U1)] public bool SystemS2;
        [MarshalAs(UnmanagedType.U1)] public bool SystemS3;
        [MarshalAs(UnmanagedType.U1)] public bool SystemS4;
        [MarshalAs(UnmanagedType.U1)] public bool SystemS5;
        [MarshalAs(UnmanagedType.U1)] public bool HiberFilePresent;
        [MarshalAs(UnmanagedType.U1)] public bool FullWake;
        [MarshalAs(UnmanagedType.U1)] public bool VideoDimPresent;
        [MarshalAs(UnmanagedType.U1)] public bool ApmPresent;
        [MarshalAs(UnmanagedType.U1)] public bool UpsPresent;
        [MarshalAs(UnmanagedType.U1)] public bool ThermalControl;
        [MarshalAs(UnmanagedType.U1)] public bool ProcessorThrottle;
        /// <summary>
        /// The two throttle values are plain bytes, not flags, so they need no MarshalAs.
        /// </summary>
        public byte ProcessorMinThrottle;
        public byte ProcessorMaxThrottle;
        [MarshalAs(UnmanagedType.U1)] public bool FastSystemS4;
        /// <summary>
        /// The spare arrays carry no data but fill the native layout. ByValArray with SizeConst
        /// inlines exactly that many bytes, so resizing or dropping them misaligns every field
        /// after them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public byte[] spare2;
        [MarshalAs(UnmanagedType.U1)] public bool DiskSpinDown;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] spare3;
        [MarshalAs(UnmanagedType.U1)] public bool SystemBatteriesPresent;
        [MarshalAs(UnmanagedType.U1)] public bool BatteriesAreShortTerm;
        /// <summary>
        /// Three scales are inlined in place, eight bytes each.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public BATTERY_REPORTING_SCALE[] BatteryScale;
        /// <summary>
        /// These five are SYSTEM_POWER_STATE values in winnt.h, carried as four-byte ints.
        /// </summary>
        public int AcOnLineWake;
        public int SoftLidWake;
        public int RtcWake;
        public int MinDeviceWakeState;
        public int DefaultLowLatencyWake;
    }

    /// <summary>
    /// Types of zenroroapi.dll (NvAPIMap); no caller uses their members.
    /// </summary>
    public enum NV_STATUS { }
    public enum NV_PWR_SOURCE { }
    public enum NV_SELECT { }
    public enum NV_LEVEL { }
}
