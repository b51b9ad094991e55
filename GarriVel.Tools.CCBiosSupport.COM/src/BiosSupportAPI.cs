/*
 * Declares the dual COM interface for stealth mode, illuminated keyboard, application running
 * state and battery charging; the implementing class returns false on any failure.
 */
using System;
using System.Runtime.InteropServices;

namespace GarriVel.Tools.CCBiosSupport.COM
{
    /// <summary>
    /// Registered clients bind to this GUID, so changing it breaks them.
    /// </summary>
    [ComVisible(true),
    Guid(Settings.IIDCCBiosSupport),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface BiosSupportAPI
    {
        bool GetStealthModeState();
        bool SetStealthModeState(bool stealthModeState);
        bool HasIluminatedKeyboard();
        bool SetApplicationRunningState(string appTitle, bool isRunning);

        bool GetBatteryChargingDisable();
        bool SetBatteryChargingDisable(bool isDisabled);
    }
}
