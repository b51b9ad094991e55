/*
 * Exposes BIOS feature switches to COM clients: stealth mode, battery charging disable,
 * illuminated keyboard detection and an application running flag. Each method takes the static
 * lock, lazily initializes the process-wide native state through Init, makes one native call and
 * returns true only for a zero status and, for getters, a set flag byte. Any exception becomes
 * false rather than crossing the COM boundary. Native state is shared by every instance, is freed
 * by whichever instance's finalizer runs, and is rebuilt lazily by the next call.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace GarriVel.Tools.CCBiosSupport.COM
{
    [ComVisible(true),
    Guid(Settings.CLASSIDCCBiosSupport),
    ClassInterface(ClassInterfaceType.None)]
    public class BiosSupportAPIClass :BiosSupportAPI
    {
        /// <summary>
        /// Shared by all instances and set only when the native Init returns 0, so a failed Init is
        /// tried again on the next call.
        /// </summary>
        static bool apiWasInit = false;
        /// <summary>
        /// Held around Init with each native call and around Free, so the finalizer of one instance
        /// never frees the native state while another instance is inside a call.
        /// </summary>
        static readonly object sync = new object();

        /// <summary>
        /// Calls the native Init at most once until Free clears the flag. Callers already hold
        /// sync.
        /// </summary>
        bool Init()
        {
            if (apiWasInit)
                return true;
            else
                return (apiWasInit = (BiosSupportAPIMap.Init() == 0));
        }
        /// <summary>
        /// Does nothing if Init never succeeded.
        /// </summary>
        void Free()
        {
            if (!apiWasInit)
                return;

            // The flag is cleared before the native Free, so whatever Free does, the next call
            // runs the native Init again.
            apiWasInit = false;
            BiosSupportAPIMap.Free();
        }
        /// <summary>
        /// The finalizer frees the shared native state once no call is running; the other
        /// instances' next call re-initializes.
        /// </summary>
        ~BiosSupportAPIClass()
        {
            lock (sync)
                Free();
        }

        #region BiosSupportAPI Members
        /// <summary>
        /// Stealth mode counts as on only for status 0 with a state byte of exactly 1. For example,
        /// status 0 with state 2 gives false.
        /// </summary>
        public bool GetStealthModeState()
        {
            lock (sync)
            try
            {
                if (!Init())
                    return false;

                byte stealthModeState = 0;
                int result = BiosSupportAPIMap.GetStealthModeState(out stealthModeState);
                return (result == 0) && (stealthModeState == 1);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Success means the native setter returned 0. The flag goes across as 1 or 0 through
        /// ToByte.
        /// </summary>
        public bool SetStealthModeState(bool stealthModeState)
        {
            lock (sync)
            try
            {
                if (!Init())
                    return false;
                return BiosSupportAPIMap.SetStealthModeState(ToByte(stealthModeState)) == 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The registry marker is written only when detection succeeds. Registry errors never
        /// change the result because SaveIlluminatedKeyboardValue swallows them.
        /// </summary>
        public bool HasIluminatedKeyboard()
        {
            lock (sync)
            try
            {
                if (!Init())
                    return false;
                byte hasKeyboard = 0;
                bool blHasKeyboard = (BiosSupportAPIMap.HastIluminatedKeyboard(out hasKeyboard) == 0) && hasKeyboard == 1;
                if (blHasKeyboard)
                    SaveIlluminatedKeyboardValue();
                return blHasKeyboard;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the key writable under LocalMachine and sets a DWORD of 1. If the key is missing
        /// or any step throws, the method returns silently.
        /// </summary>
        public void SaveIlluminatedKeyboardValue()
        {
            try
            {
                Microsoft.Win32.RegistryKey Key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Cyberel\", true);
                if (Key == null)
                    return;
                Key.SetValue("GalraLixKeyboard", 1, Microsoft.Win32.RegistryValueKind.DWord);
                Key.Close();
            }
            catch { }
        }

        public bool SetApplicationRunningState(string appTitle, bool isRunning)
        {
            lock (sync)
            try
            {
                if (!Init())
                    return false;
                // The title is passed as a BSTR, as declared in BiosSupportAPIMap.
                return BiosSupportAPIMap.SetApplicationRunningState(appTitle, ToByte(isRunning)) ==0;
            }
            catch
            {
                return false;
            }
        }

        public bool GetBatteryChargingDisable()
        {
            lock (sync)
            try
            {
                if (!Init())
                    return false;
                byte isDisable = 0;
                // Unlike stealth mode, any nonzero byte counts as disabled. For example, status 0
                // with byte 2 gives true.
                return BiosSupportAPIMap.GetBatteryChargingDisable(out isDisable) == 0 && isDisable != 0;
            }
            catch
            {
                return false;
            }
        }

        public bool SetBatteryChargingDisable(bool isDisabled)
        {
            lock (sync)
            try
            {
                if (!Init())
                    return false;
                return BiosSupportAPIMap.SetBatteryChargingDisable(ToByte(isDisabled)) == 0;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Maps true to 1 and false to 0, the byte form the native setters take.
        /// </summary>
        private byte ToByte(bool value)
        {
            return (byte)(value ? 1 : 0);
        }

    }
}
