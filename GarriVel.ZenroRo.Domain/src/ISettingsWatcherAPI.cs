/*
 * Declares registering a named service event handler and watching power events through it. It also
 * covers subscribing to and unsubscribing from changes of one power setting by GUID.
 */
using System;

namespace GarriVel.ZenroRo.Domain
{
    public interface ISettingsWatcherAPI
    {
        IntPtr registerEventHandler(string name, ServiceEventHandler function);
        bool watchPowerEvents(IntPtr eventHandler);
        bool requestStop(IntPtr eventHandler);
        IPowerBroadcastSetting getPowerBroadcastSetting(IntPtr eventData);
        IPowerBroadcastSetting getPowerStatusChangeBroadcastSetting(IntPtr eventData);
        /// <summary>
        /// The returned handle is what unregisterSettingChange takes.
        /// </summary>
        IntPtr registerSettingChange(IntPtr handle, Guid setting, int flags);
        void unregisterSettingChange(IntPtr handle);
    }
}
