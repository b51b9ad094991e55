/*
 * Declares P/Invoke bindings to the Windows power-management functions that store a setting's AC
 * or DC value index within a power scheme.
 */
using System;
using System.Runtime.InteropServices;

namespace GarriVel.ZenroRo.COM  
{
	public class PowerProfMap
    {
        /// <summary>
        /// Each GUID is passed as a 16-byte array, which marshals as a pointer to its data, and the
        /// uint result is the native status code.
        /// </summary>
        [DllImport("PowrProf.dll", EntryPoint = "PowerWriteACValueIndex")]
        public static extern uint PowerWriteACValueIndex(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, uint AcValueIndex);

        [DllImport("PowrProf.dll", EntryPoint = "PowerWriteDCValueIndex")]
        public static extern uint PowerWriteDCValueIndex(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, uint DcValueIndex);
    }
}
