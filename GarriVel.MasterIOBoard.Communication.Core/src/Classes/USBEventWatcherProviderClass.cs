/*
 * Builds WMI event watchers that report USB device arrival and removal. Each property read creates
 * a new scope, query and watcher, so the caller owns starting, stopping and disposing each one.
 * The query starts from USBDetectionQuery, then has its event class, polling interval and
 * condition set.
 */
using System;
using System.Management;

namespace GarriVel.MasterIOBoard.Communication.Core.Classes
{
    public class USBEventWatcherProviderClass : USBEventWatcherProvider
    {
        #region WMI QUERY AND SCOPE FOR USB DEVICE EVENTS.
        const string USBDetectionQuery = "Select * from Win32_PnPEntity Where Name = 'USB Human Interface Device'";
        const string USBDetectionScope = "root\\CIMV2:Win32_PnPEntity";
        const string Condition = "TargetInstance ISA 'Win32_USBControllerdevice'";
        private WqlEventQuery QueryFor(string eventClassName)
        {
            var query = new WqlEventQuery(USBDetectionQuery);

            query.EventClassName = eventClassName;
            // Instance events are polled, so a one-second interval bounds how late an insertion or
            // removal is reported.
            query.WithinInterval = new TimeSpan(0, 0, 1);
            query.Condition = Condition;

            return query;
        }
        private ManagementScope Scope
        {
            get
            {
                var scope = new ManagementScope(USBDetectionScope);

                // The WMI connection is made with the caller's privileges enabled.
                scope.Options.EnablePrivileges = true;

                return scope;
            }
        }
        #endregion

        #region USBEventWatcherProvider members

        /// <summary>
        /// Two reads give two independent watchers, not a shared one.
        /// </summary>
        public ManagementEventWatcher WatcherForInsertion
        {
            get { return new ManagementEventWatcher(Scope, QueryFor("__InstanceCreationEvent")); }
        }
        public ManagementEventWatcher WatcherForRemoval
        {
            get { return new ManagementEventWatcher(Scope, QueryFor("__InstanceDeletionEvent")); }
        }
        #endregion
      
    }
}
