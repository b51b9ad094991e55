/*
 * Turns WMI insertion and removal notifications into DeviceInserted and DeviceRemoved events for
 * one product ID. Start takes both watchers from USBEventWatcher, which must be set first,
 * attaches the handlers and starts them; Stop detaches, disposes and forgets them. An insertion
 * counts only if it reports the watched PID, and a removal counts only once that PID can no longer
 * be found.
 */
using System;

using System.Management;

using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.GalraLix.Communication.PID0x514.Classes
{
    public class HIDDeviceWatcherClass : HIDDeviceWatcher
    {
        private readonly ushort productId;
        private readonly Hid device = new Hid();
        
        private ManagementEventWatcher HidInsertedWatcher = null;
        private ManagementEventWatcher HidRemovedWatcher = null;

        public USBEventWatcherProvider USBEventWatcher { get; set; }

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
        /// A watcher that was never started is null and is skipped, so Stop can be called before
        /// Start.
        /// </summary>
        public void Stop()
        {
            if (HidRemovedWatcher != null)
            {
                // Detaching with a new delegate works because delegates compare equal by target
                // and method.
                HidRemovedWatcher.EventArrived -= new EventArrivedEventHandler(HidDeviceRemovedHandler);
                HidRemovedWatcher.Dispose();
                HidRemovedWatcher = null;
            }

            if (HidInsertedWatcher != null)
            {
                HidInsertedWatcher.EventArrived -= new EventArrivedEventHandler(HidDeviceAddedHandler);
                HidInsertedWatcher.Dispose();
                HidInsertedWatcher = null;
            }
        }

        private void HidDeviceInsertedWatcher()
        {
            HidInsertedWatcher = USBEventWatcher.WatcherForInsertion;
            HidInsertedWatcher.EventArrived += new EventArrivedEventHandler(HidDeviceAddedHandler);
            HidInsertedWatcher.Start();
        }

        private void HidDeviceRemovedWatcher()
        {
            HidRemovedWatcher = USBEventWatcher.WatcherForRemoval;
            HidRemovedWatcher.EventArrived += new EventArrivedEventHandler(HidDeviceRemovedHandler);
            HidRemovedWatcher.Start();
        }

        private void HidDeviceAddedHandler(object sender, EventArgs e)
        {
            ushort pid = Hid.ReportHidDeviceInserted();
            // Insertions of other products, and insertions with no subscriber, are ignored.
            if (productId == pid && DeviceInserted != null)
            {
                DeviceInserted();
            }
        }

        private void HidDeviceRemovedHandler(object sender, EventArgs e)
        {
            bool result = true;
            // With productId 0 the search is skipped and result stays true, so DeviceRemoved is
            // never raised; otherwise removal of some other device leaves result true as long as
            // this product is still found.
            if (productId != 0)
              result = device.FindDevice((int)EGALRALIXV3PRODS.EGALRALIX_DAWN_VID, productId);

            if (!result && DeviceRemoved != null)
                DeviceRemoved();
        }

        public event DeviceChangedEventHandle DeviceInserted;
        public event DeviceChangedEventHandle DeviceRemoved;
    }
}
