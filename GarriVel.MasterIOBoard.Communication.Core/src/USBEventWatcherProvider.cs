/*
 * Supplies WMI watchers for USB insertion and removal events.
 */
using System.Management;

namespace GarriVel.MasterIOBoard.Communication.Core
{
    public interface USBEventWatcherProvider
    {
        ManagementEventWatcher WatcherForInsertion { get; }
        ManagementEventWatcher WatcherForRemoval { get; }
    }
}
