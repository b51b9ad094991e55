using System;

namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// Calls back each added setting's callback when its power notification arrives.
    /// </summary>
    public interface ISettingsWatcher : IService
    {
        void add(Guid setting, SettingChanged callback);
    }
}
