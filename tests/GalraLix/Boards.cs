using System;
using System.Collections.Generic;
using System.Linq;
using GarriVel.CommandCenter.Tools.Classes;
using GarriVel.GalraLix.Communication;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.Stubs.UsbWatcher;
using PID0x511 = GarriVel.GalraLix.Communication.PID0x511.Classes;
using PID0x514 = GarriVel.GalraLix.Communication.PID0x514.Classes;
using PID0x516 = GarriVel.GalraLix.Communication.PID0x516.Classes;

namespace GarriVel.Tests.GalraLix
{
    /// <summary>
    /// The plug-ins' boards without following their watchers (another repository of the test
    /// run does, and a second one would take its plug events).
    /// </summary>
    public class Boards : GalraLixDeviceRepository
    {
        private static Boards boards;

        /// <summary>
        /// The boards as the stand-in now plugs them (GARRIVEL_HID_BOARDS); the 0x511 chassis
        /// takes the computer's model from the WMI reader stand-in.
        /// </summary>
        public static Boards PlugIn()
        {
            if (boards == null)
            {
                if (PID0x511.ObjectFactory.Watcher == null) PID0x511.ObjectFactory.Watcher = new UsbBoardWatcher(0x511);
                if (PID0x514.ObjectFactory.Watcher == null) PID0x514.ObjectFactory.Watcher = new UsbBoardWatcher(0x514);
                boards = new Boards();
                var chassis = (PID0x511.GalraLixCapableDeviceClass)boards.AllDevices.Single(d => d.ProductId == "0511");
                ((ModelProviderClass)chassis.ModelProvider).WMIModelReader = new GarriVel.Stubs.Wmi.ModelReader();
            }
            boards.AllDevices.ForEach(device => device.IsPresent = device.ForceConnection());
            return boards;
        }

        public List<GalraLixCapableDevice> AllDevices { get; } = new List<GalraLixCapableDevice>
        {
            PID0x511.GalraLixCapableDeviceRepository.Instance,
            PID0x514.GalraLixCapableDeviceRepository.Instance,
            PID0x516.GalraLixCapableDeviceRepository.Instance
        };

        public GalraLixCapableDevice ChassisDevice
        {
            get { return AllDevices.Find(device => device.IsPresent && device.DeviceType == DeviceType.BusGift); }
        }

        public GalraLixCapableDevice MainDevice
        {
            get { return AllDevices.Where(device => device.IsPresent).OrderBy(device => device.DeviceType).FirstOrDefault(); }
        }

        public event DeviceChangedEventHandle DevicesChanged;
        public event DeviceChangedEventHandle DevicesAddedRemoved;

        public void Dispose()
        {
        }
    }
}
