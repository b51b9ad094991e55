using Microsoft.Win32;

namespace GarriVel.Tools.Classes
{
    /// <summary>
    /// Builds the tools' services and readers, each joined to what it reads from.
    /// </summary>
    public class ObjectFactory
    {
        public static RegistryService NewRegistryService(bool forceCreation, RegistryKey registryRoot, string rootPath, string keyPath)
        {
            return new RegistryServiceClass(forceCreation, registryRoot, rootPath, keyPath);
        }

        public static UacAPI NewUacAPI()
        {
            return new UacAPIClass();
        }

        public static ManufacturerReader NewManufacturerReader()
        {
            return new WMIManufacturerReader { WmiAPI = new WmiAPIMap() };
        }

        public static ModelReader NewWMIModelReader()
        {
            return new WMIModelReader { WmiAPI = new WmiAPIMap() };
        }

        public static ModelReader NewRegistryModelReader()
        {
            return new RegistryModelReader { RegistryService = NewRegistryService(false, Registry.LocalMachine, "Software", "Cyberel\\Cyberel GalraLix") };
        }

        /// <summary>
        /// A reader handed in where the machine's WMI cannot be read; null: WMI.
        /// </summary>
        public static PCSystemTypeReader PCSystemTypeReader { get; set; }

        public static PCSystemTypeReader NewPCSystemTypeReader()
        {
            return PCSystemTypeReader ?? new WMIPCSystemTypeReader { WmiAPI = new WmiAPIMap() };
        }

        public static OSInformer NewOSInformer()
        {
            return new OSInformer();
        }
    }
}
