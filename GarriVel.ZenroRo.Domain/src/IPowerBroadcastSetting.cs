using System;

namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// One power notification: the setting it is about and its new value, an index or a Guid.
    /// </summary>
    public interface IPowerBroadcastSetting
    {
        Guid Setting { get; }
        int CurrentIndex { get; }
        Guid Id { get; }
    }
}
