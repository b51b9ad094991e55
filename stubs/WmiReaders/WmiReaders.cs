// Stand-in for WMI behind GarriVelTools' readers (WMIModelReader, WMIManufacturerReader,
// WMIPCSystemTypeReader), which Mono cannot serve (System.Management throws). These readers
// are handed in where the code takes a reader (e.g. ModelProviderClass.WMIModelReader). The
// machine's Win32_ComputerSystem instance is given by the environment: WMI_Win32_ComputerSystem_
// <Property> (Model, Manufacturer, PCSystemType); an unset property reads as null, as a missing
// instance does.
using System;

namespace GarriVel.Stubs.Wmi
{
    internal static class Win32_ComputerSystem
    {
        internal static string Get(string property)
        {
            return Environment.GetEnvironmentVariable("WMI_Win32_ComputerSystem_" + property);
        }
    }

    public class ModelReader : GarriVel.Tools.ModelReader
    {
        public string Read()
        {
            return Win32_ComputerSystem.Get("Model");
        }
    }

    public class ManufacturerReader : GarriVel.Tools.ManufacturerReader
    {
        public string Read()
        {
            return Win32_ComputerSystem.Get("Manufacturer");
        }
    }

    public class PCSystemTypeReader : GarriVel.Tools.PCSystemTypeReader
    {
        public int PCSystemType
        {
            get { return Convert.ToInt32(Win32_ComputerSystem.Get("PCSystemType")); }
        }
    }
}
