using GarriVel.Stubs.UsbWatcher;
using PID0x511 = GarriVel.GalraLix.Communication.PID0x511.Classes;
using PID0x514 = GarriVel.GalraLix.Communication.PID0x514.Classes;

namespace GarriVel.Tests.Lighting
{
    /// <summary>
    /// Hands the USB watcher stand-in to the board plug-ins 004 and 010, once per test run and
    /// before any device is made (their WMI watcher cannot start under Mono).
    /// </summary>
    public static class LightingWatchers
    {
        public static void HandIn()
        {
            if (PID0x511.ObjectFactory.Watcher == null)
                PID0x511.ObjectFactory.Watcher = new UsbBoardWatcher(0x511);
            if (PID0x514.ObjectFactory.Watcher == null)
                PID0x514.ObjectFactory.Watcher = new UsbBoardWatcher(0x514);
        }
    }
}
