// Stands in for what Windows gives the Thermal Controls controller and Mono lacks, the WMI USB
// insertion/removal events: hands the USB watcher stand-in (stubs/UsbWatcher) to the
// controller's device discovery, then runs the controller's own Main (018).
using System;
using GarriVel.MasterIOBoard.Communication.PID0x513;
using GarriVel.Stubs.UsbWatcher;

namespace GarriVel.Stubs.ThermalControlsHost
{
    public static class ThermalControlsHost
    {
        [STAThread]
        public static void Main()
        {
            GarriVel.ThermalControls.DeviceDiscovery.ObjectFactory.Watcher = new UsbBoardWatcher(DeviceSettings.ProductId);
            GarriVel.ThermalControls.Controller.Program.Main();
        }
    }
}
