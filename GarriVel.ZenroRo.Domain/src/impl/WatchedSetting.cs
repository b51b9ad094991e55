using System;

namespace GarriVel.ZenroRo.Domain.impl
{
    /// <summary>
    /// A watched setting, its callback and its notification handle while registered.
    /// </summary>
    public class WatchedSetting
    {
        public WatchedSetting(Guid setting, SettingChanged callback)
        {
            Setting = setting;
            Callback = callback;
        }

        public Guid Setting { get; private set; }
        public SettingChanged Callback { get; private set; }
        public IntPtr Handle { get; set; }
    }
}
