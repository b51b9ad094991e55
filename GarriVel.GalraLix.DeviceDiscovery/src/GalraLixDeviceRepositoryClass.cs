using System;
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
    /// their presence: searched at start, then as the plug-ins' watchers report their board
    /// inserted or removed.
    /// </summary>
    public class GalraLixDeviceRepositoryClass : GalraLixDeviceRepository
    {
        private readonly List<GalraLixCapableDevice> devices;
        private readonly List<Action> unfollow = new List<Action>();

        public GalraLixDeviceRepositoryClass()
        {
            devices = new List<GalraLixCapableDevice>
            {
                PID0x511.GalraLixCapableDeviceRepository.Instance,
                PID0x514.GalraLixCapableDeviceRepository.Instance,
                PID0x516.GalraLixCapableDeviceRepository.Instance
            };
            // The devices are each plug-in's one instance, shared with any other repository, so
            // every board is searched again rather than trusting an earlier connection.
            foreach (GalraLixCapableDevice device in devices)
            {
                device.IsInstalled = true;
                device.IsPresent = device.ForceConnection();
            }

            // The watchers exist once the devices above are made.
            follow(PID0x511.ObjectFactory.Watcher, devices[0]);
            follow(PID0x514.ObjectFactory.Watcher, devices[1]);
        }

        private void follow(HIDDeviceWatcher watcher, GalraLixCapableDevice device)
        {
            DeviceChangedEventHandle inserted = () => boardChanged(device, true);
            DeviceChangedEventHandle removed = () => boardChanged(device, false);
            watcher.DeviceInserted += inserted;
            watcher.DeviceRemoved += removed;
            unfollow.Add(() => { watcher.DeviceInserted -= inserted; watcher.DeviceRemoved -= removed; });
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
        /// The board is searched again (it may have come back under its boot loader); an inserted
        /// board counts as present even while its firmware is being written, when the search is
        /// refused. DevicesAddedRemoved when its presence changed, otherwise DevicesChanged.
        /// </summary>
        private void boardChanged(GalraLixCapableDevice device, bool inserted)
        {
            bool present = device.ForceConnection() || inserted;
            bool addedRemoved = present != device.IsPresent;
            device.IsPresent = present;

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
            unfollow.ForEach(stop => stop());
            devices.ForEach(device => device.Dispose());
        }
    }
}
