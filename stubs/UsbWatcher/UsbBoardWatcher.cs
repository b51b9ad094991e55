using System;
using System.Runtime.InteropServices;
using System.Threading;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.Stubs.UsbWatcher
{
    /// <summary>
    /// Stands in for the WMI USB insertion/removal watcher (HIDDeviceWatcherClass over
    /// USBEventWatcherProvider), which Mono cannot run: it asks the HID stand-in (hid.dll) four
    /// times a second whether the board with the given product ID is plugged in and raises
    /// DeviceInserted or DeviceRemoved when that changes.
    /// </summary>
    public class UsbBoardWatcher : HIDDeviceWatcher
    {
        [DllImport("hid.dll")]
        private static extern int StubHid_IsPresent(ushort pid);

        private readonly ushort productId;
        private Timer timer;
        private bool present;

        public UsbBoardWatcher(ushort pid)
        {
            productId = pid;
        }

        public event DeviceChangedEventHandle DeviceInserted;
        public event DeviceChangedEventHandle DeviceRemoved;

        public void Start()
        {
            present = StubHid_IsPresent(productId) != 0;
            timer = new Timer(poll, null, 250, 250);
        }

        public void Stop()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        private void poll(object state)
        {
            bool now = StubHid_IsPresent(productId) != 0;
            if (now == present)
                return;
            present = now;
            DeviceChangedEventHandle handler = now ? DeviceInserted : DeviceRemoved;
            if (handler != null)
                handler();
        }
    }
}
