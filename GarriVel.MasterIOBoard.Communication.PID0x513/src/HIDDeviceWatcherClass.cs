/*
 * Watches for one HID product being plugged in or removed, using the insertion and removal
 * management event watchers supplied by USBEventWatcher. Start hooks a handler to each watcher and
 * starts it, and Stop releases both. An insertion is raised when the product id from
 * Hid.ReportHidDeviceInserted equals the watched one. A removal is raised when a lookup by
 * Hid.VendorId and the watched product id no longer finds a device.
 */
using System;
using System.Management;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.MasterIOBoard.Communication.PID0x513
{
    /// <summary>
    /// Turns WMI insertion and removal events into DeviceInserted/DeviceRemoved for one product id.
    /// </summary>
    public class HIDDeviceWatcherClass : HIDDeviceWatcher
    {
        private readonly ushort productId;

        /// <summary>
        /// Must be set before Start, because Start reads both watchers from it and a null provider
        /// throws there.
        /// </summary>
        public USBEventWatcherProvider USBEventWatcher 
        { 
            get;
            set;
        }
        private ManagementEventWatcher HidInsertedWatcher;
        private ManagementEventWatcher HidRemovedWatcher;

        /// <summary>
        /// Used only by the removal handler for FindDevice; the insertion path calls the static
        /// Hid.ReportHidDeviceInserted instead.
        /// </summary>
        private readonly Hid device = new Hid();
        public HIDDeviceWatcherClass(ushort pid)
        {
            productId = pid;
        }
        public void Start()
        {
            HidDeviceInsertedWatcher();
            HidDeviceRemovedWatcher();
        }
        /// <summary>
        /// Handlers are removed before disposal so no event reaches this instance after Stop.
        /// </summary>
        public void Stop()
        {
            if (HidRemovedWatcher != null)
            {
                HidRemovedWatcher.EventArrived -= HidDeviceRemovedHandler;
                HidRemovedWatcher.Dispose();
                HidRemovedWatcher = null;
            }
            if (HidInsertedWatcher != null)
            {
                HidInsertedWatcher.EventArrived -= HidDeviceAddedHandler;
                HidInsertedWatcher.Dispose();
                HidInsertedWatcher = null;
            }
        }

        private void HidDeviceInsertedWatcher()
        {
            HidInsertedWatcher = USBEventWatcher.WatcherForInsertion;
            HidInsertedWatcher.EventArrived += HidDeviceAddedHandler;
            HidInsertedWatcher.Start();
        }

        private void HidDeviceRemovedWatcher()
        {
            HidRemovedWatcher = USBEventWatcher.WatcherForRemoval;
            HidRemovedWatcher.EventArrived += HidDeviceRemovedHandler;
            HidRemovedWatcher.Start();
        }

        private void HidDeviceAddedHandler(object sender, EventArgs e)
        {
            ushort pid = Hid.ReportHidDeviceInserted();
            // Only insertions whose reported product id matches the watched one are raised.
            if (productId == pid && DeviceInserted != null)
            {
                DeviceInserted();
            }
        }
        private void HidDeviceRemovedHandler(object sender, EventArgs e)
        {
            bool found = true;
            // With product id 0 no lookup is done and removal is never reported.
            if (productId != 0)
                found = device.FindDevice(Hid.VendorId, productId);
            // Removal events arrive for any device, so the event fires only when the watched
            // device is gone; removing another device while this one stays attached leaves found
            // true and raises nothing.
            if (!found)
            {
                if (DeviceRemoved != null)
                {
                    DeviceRemoved();
                }
            }
        }

        public event DeviceChangedEventHandle DeviceInserted;
        public event DeviceChangedEventHandle DeviceRemoved;
    }
}
