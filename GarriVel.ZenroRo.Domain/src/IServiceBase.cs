using System;

namespace GarriVel.ZenroRo.Domain
{
    /// <summary>
    /// The service that receives power notifications for a settings watcher.
    /// </summary>
    public interface IServiceBase
    {
        IntPtr Handle { get; }
        string Name { get; }
        ServiceEventHandler EventHandler { set; }
    }
}
