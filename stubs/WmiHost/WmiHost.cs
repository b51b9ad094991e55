// Stand-in for the WMI service Windows runs beside a program (Mono's System.Management throws):
// hands the WMI stand-ins to the factories of the lighting programs' libraries where they take one
// (the boards' USB watchers, the chassis board's model reader, the PC system type reader), then
// runs the program named by the first argument in this process, with the other arguments. It
// lies beside that program (the build copies it beside 002), so the program finds its helpers
// and files in its own folder.
using System;
using System.Linq;
using GarriVel.CommandCenter.Tools.Classes;
using GarriVel.Stubs.UsbWatcher;
using PID0x511 = GarriVel.GalraLix.Communication.PID0x511.Classes;
using PID0x514 = GarriVel.GalraLix.Communication.PID0x514.Classes;

namespace GarriVel.Stubs.WmiHost
{
    internal static class WmiHost
    {
        [STAThread]
        private static int Main(string[] args)
        {
            PID0x511.ObjectFactory.Watcher = new UsbBoardWatcher(0x511);
            PID0x514.ObjectFactory.Watcher = new UsbBoardWatcher(0x514);
            var chassis = (PID0x511.GalraLixCapableDeviceClass)PID0x511.GalraLixCapableDeviceRepository.Instance;
            ((ModelProviderClass)chassis.ModelProvider).WMIModelReader = new Wmi.ModelReader();
            GarriVel.Tools.Classes.ObjectFactory.PCSystemTypeReader = new Wmi.PCSystemTypeReader();
            return AppDomain.CurrentDomain.ExecuteAssembly(args[0], args.Skip(1).ToArray());
        }
    }
}
