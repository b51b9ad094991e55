using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using GarriVel.GalraLix.Communication;
using GarriVel.MasterIOBoard.Communication;
using MasterIOBoardObjectFactory = GarriVel.MasterIOBoard.Communication.Core.ObjectFactory;

namespace GarriVel.GalraLix.DeviceDiscovery
{
    /// <summary>
    /// Holds the device of every board plug-in (each plug-in's own repository Instance) and keeps
    /// their presence: checked at start and again on every USB insertion or removal.
    /// </summary>
    public class GalraLixDeviceRepositoryClass : GalraLixDeviceRepository
    {
        private readonly List<GalraLixCapableDevice> devices = new List<GalraLixCapableDevice>
        {
            GarriVel.GalraLix.Communication.PID0x511.Classes.GalraLixCapableDeviceRepository.Instance,
            GarriVel.GalraLix.Communication.PID0x514.Classes.GalraLixCapableDeviceRepository.Instance,
            GarriVel.GalraLix.Communication.PID0x516.Classes.GalraLixCapableDeviceRepository.Instance
        };
        private ManagementEventWatcher insertedWatcher;
        private ManagementEventWatcher removedWatcher;

        public GalraLixDeviceRepositoryClass()
        {
            foreach (GalraLixCapableDevice device in devices)
            {
                device.IsInstalled = true;
                device.IsPresent = device.ConnectIfNeeded();
            }

            USBEventWatcherProvider provider = new MasterIOBoardObjectFactory().NewUSBEventWatcherProvider();
            insertedWatcher = provider.WatcherForInsertion;
            insertedWatcher.EventArrived += usbDevicesChanged;
            insertedWatcher.Start();
            removedWatcher = provider.WatcherForRemoval;
            removedWatcher.EventArrived += usbDevicesChanged;
            removedWatcher.Start();
        }

        public List<GalraLixCapableDevice> AllDevices
        {
            get { return devices; }
        }

        public GalraLixCapableDevice ChassisDevice
        {
            get { return devices.Find(device => device.IsPresent && device.DeviceType == DeviceType.BusGift); }
        }

        public GalraLixCapableDevice MainDevice
        {
            get { return devices.Where(device => device.IsPresent).OrderBy(device => device.DeviceType).FirstOrDefault(); }
        }

        public event DeviceChangedEventHandle DevicesChanged;
        public event DeviceChangedEventHandle DevicesAddedRemoved;

        /// <summary>
        /// Every board is searched again; DevicesAddedRemoved when one came or went, otherwise
        /// DevicesChanged.
        /// </summary>
        private void usbDevicesChanged(object sender, EventArrivedEventArgs e)
        {
            bool addedRemoved = false;
            foreach (GalraLixCapableDevice device in devices)
            {
                bool present = device.ForceConnection();
                addedRemoved |= present != device.IsPresent;
                device.IsPresent = present;
            }

            DeviceChangedEventHandle handler = addedRemoved ? DevicesAddedRemoved : DevicesChanged;
            if (handler != null)
            {
                handler();
            }
        }

        public void Dispose()
        {
            foreach (ManagementEventWatcher watcher in new[] { insertedWatcher, removedWatcher })
            {
                watcher.EventArrived -= usbDevicesChanged;
                watcher.Stop();
                watcher.Dispose();
            }
            devices.ForEach(device => device.Dispose());
        }
    }
}
