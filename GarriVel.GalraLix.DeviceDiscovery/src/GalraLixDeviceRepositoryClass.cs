using System.Collections.Generic;
using System.Linq;
using GarriVel.GalraLix.Communication;
using GarriVel.MasterIOBoard.Communication;
using PID0x511 = GarriVel.GalraLix.Communication.PID0x511.Classes;
using PID0x514 = GarriVel.GalraLix.Communication.PID0x514.Classes;
using PID0x516 = GarriVel.GalraLix.Communication.PID0x516.Classes;

namespace GarriVel.GalraLix.DeviceDiscovery
{
    /// <summary>
    /// Holds the device of every board plug-in (each plug-in's own repository Instance) and keeps
    /// their presence: checked at start and again whenever a plug-in's watcher reports its board
    /// inserted or removed.
    /// </summary>
    public class GalraLixDeviceRepositoryClass : GalraLixDeviceRepository
    {
        private readonly List<GalraLixCapableDevice> devices;
        private readonly List<HIDDeviceWatcher> watchers;

        public GalraLixDeviceRepositoryClass()
        {
            devices = new List<GalraLixCapableDevice>
            {
                PID0x511.GalraLixCapableDeviceRepository.Instance,
                PID0x514.GalraLixCapableDeviceRepository.Instance,
                PID0x516.GalraLixCapableDeviceRepository.Instance
            };
            foreach (GalraLixCapableDevice device in devices)
            {
                device.IsInstalled = true;
                device.IsPresent = device.ConnectIfNeeded();
            }

            // The watchers exist once the devices above are made.
            watchers = new List<HIDDeviceWatcher> { PID0x511.ObjectFactory.Watcher, PID0x514.ObjectFactory.Watcher };
            foreach (HIDDeviceWatcher watcher in watchers)
            {
                watcher.DeviceInserted += boardsChanged;
                watcher.DeviceRemoved += boardsChanged;
            }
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
        private void boardsChanged()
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

        /// <summary>
        /// Stops following the watchers and releases every device (its watcher and worker thread).
        /// </summary>
        public void Dispose()
        {
            foreach (HIDDeviceWatcher watcher in watchers)
            {
                watcher.DeviceInserted -= boardsChanged;
                watcher.DeviceRemoved -= boardsChanged;
            }
            devices.ForEach(device => device.Dispose());
        }
    }
}
