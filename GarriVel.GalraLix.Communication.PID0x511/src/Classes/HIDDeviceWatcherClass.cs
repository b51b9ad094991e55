/*
 * Turns USB insertion and removal events from System.Management watchers, which USBEventWatcher
 * supplies, into DeviceInserted and DeviceRemoved events for one product ID. Start takes both
 * watchers from the provider and subscribes to them; Stop unsubscribes and disposes them, so the
 * provider must be set before Start. Insertion is raised only when Hid reports the inserted
 * device's PID as this one; removal is raised only when this device can no longer be found.
 */
using System;
using System.Management;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.GalraLix.Communication.PID0x511.Classes
{
    public class HIDDeviceWatcherClass: HIDDeviceWatcher
    {
        public USBEventWatcherProvider USBEventWatcher { get; set; }
        private readonly ushort productId;
        private ManagementEventWatcher HidInsertedWatcher;
        private ManagementEventWatcher HidRemovedWatcher;
        /// <summary>
        /// Used only for the presence check when a removal arrives.
        /// </summary>
        private readonly Hid device = new Hid();

        public HIDDeviceWatcherClass(ushort pid)
        {
            // With a PID of 0, the removal check is skipped and the device counts as present, so
            // DeviceRemoved is never raised.
            productId = pid;
        }

        public void Start()
        {
            HidDeviceInsertedWatcher();
            HidDeviceRemovedWatcher();
        }

        /// <summary>
        /// Each watcher is cleared to null after disposal, so calling Stop again, or before Start,
        /// does nothing.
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
            if (productId == pid)
            {
                if (DeviceInserted != null)
                {
                    DeviceInserted();
                }
            }
        }

        /// <summary>
        /// A removal event can come from any USB device, so this device's presence is checked and
        /// DeviceRemoved is raised only when the device is gone.
        /// </summary>
        private void HidDeviceRemovedHandler(object sender, EventArgs e)
        {
            bool foundDevice = true;
            
            if (productId != 0)
            {
                foundDevice = device.FindDevice(0x187C, productId);
            }

            if (!foundDevice)
            {
                if (DeviceRemoved != null)
                {
                    DeviceRemoved();
                }
            }
        }

        /// <summary>
        /// Raised on the thread that delivers the management event; the APIClass handlers only
        /// enqueue work for their own thread.
        /// </summary>
        public event GarriVel.MasterIOBoard.Communication.DeviceChangedEventHandle DeviceInserted;
        public event GarriVel.MasterIOBoard.Communication.DeviceChangedEventHandle DeviceRemoved;
    }
}
