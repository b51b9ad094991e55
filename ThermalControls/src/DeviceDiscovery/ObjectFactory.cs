/*
 * Builds the discovery object and the thermal device. The device's API comes from an APIRepository
 * given the static Watcher, and its connection controller is made for that same API object.
 */
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.PID0x513;
using GarriVel.ThermalControls.Communication;
using MasterIOBoardObjectFactory = GarriVel.MasterIOBoard.Communication.Core.ObjectFactory;

namespace GarriVel.ThermalControls.DeviceDiscovery
{
    public class ObjectFactory
    {
        /// <summary>
        /// USB watcher handed to the board's API; when none is handed in, the API's own WMI
        /// watcher.
        /// </summary>
        public static HIDDeviceWatcher Watcher { get; set; }

        public static ThermalControlsDeviceDiscovery NewThermalControlsDeviceDiscovery()
        {
            return new ThermalControlsDeviceDiscoveryClass();
        }

        public static ThermalControlsCapableDevice NewThermalControlsCapableDevice()
        {
            // Watcher is read on each call, so it must be set before the first device is made, as
            // the thermal controls host does.
            API api = new APIRepository { Watcher = Watcher }.Instance;
            return new ThermalControlsCapableDeviceClass
            {
                API = api,
                ConnectionController = new MasterIOBoardObjectFactory().NewConnectionController(api)
            };
        }
    }
}
