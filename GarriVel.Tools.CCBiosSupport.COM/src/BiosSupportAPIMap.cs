/*
 * Declares the native entry points that BiosSupportAPIClass calls. Each returns an int status that
 * callers treat as success only when it is 0, and getters return their value through an out byte.
 */
using System.Runtime.InteropServices;

namespace GarriVel.Tools.CCBiosSupport.COM
{
   public class BiosSupportAPIMap
    {
        [DllImport("CCBiosSupportAPI", EntryPoint = "Init")]
        public static extern int Init();

        /// <summary>
        /// Free is bound by its C++ decorated export name, while the other entry points use plain
        /// names.
        /// </summary>
        [DllImport("CCBiosSupportAPI", EntryPoint = "?Free@@YAXXZ")]
        public static extern int Free();

        /// <summary>
        /// The MarshalAs attribute makes the title a COM BSTR, so the CharSet setting does not
        /// decide how this string is passed.
        /// </summary>
        [DllImport("CCBiosSupportAPI", EntryPoint = "SetApplicationRunningState", CharSet = CharSet.Auto)]
        public static extern int SetApplicationRunningState([MarshalAs(UnmanagedType.BStr)]string appTitle, byte isRunning);

        [DllImport("CCBiosSupportAPI", EntryPoint = "GetStealthModeState")]
        public static extern int GetStealthModeState(out byte stealthModeState);

        [DllImport("CCBiosSupportAPI", EntryPoint = "SetStealthModeState")]
        public static extern int SetStealthModeState(byte stealthModeState);

        [DllImport("CCBiosSupportAPI", EntryPoint = "GetBatteryChargingDisable")]
        public static extern int GetBatteryChargingDisable(out byte isBatteryChargingDisabled);

        [DllImport("CCBiosSupportAPI", EntryPoint = "SetBatteryChargingDisable")]
        public static extern int SetBatteryChargingDisable(byte isBatteryChargingDisabled);

        /// <summary>
        /// The entry point name must match the library's export spelling exactly.
        /// </summary>
        [DllImport("CCBiosSupportAPI", EntryPoint = "HastIluminatedKeyboard")]
        public static extern int HastIluminatedKeyboard(out byte hasIluminatedKeyboard);
    }
}
