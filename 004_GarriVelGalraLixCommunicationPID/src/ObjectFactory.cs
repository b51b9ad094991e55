using GarriVel.GalraLix.Communication.Core;
using MasterIOBoardObjectFactory = GarriVel.MasterIOBoard.Communication.Core.ObjectFactory;
using GarriVel.MasterIOBoard.Communication;
using ToolsObjectFactory = GarriVel.CommandCenter.Tools.Classes.ObjectFactory;

namespace GarriVel.GalraLix.Communication.PID0x511.Classes
{
    /// <summary>
    /// Every part built here shares one static LightsAPI, so all devices made by this factory use
    /// the same HID connection and watcher.
    /// </summary>
    public class ObjectFactory : ObjectFactoryPlug
    {
        private static readonly LightsAPI api = newApiClass();
        private static ObjectFactoryPlug instance = new ObjectFactory();

        /// <summary>
        /// Swaps in another factory. UnPlug restores the default only if it is passed the instance
        /// that is currently plugged in; any other instance leaves things unchanged.
        /// </summary>
        public static void Plug(ObjectFactoryPlug newInstance)
        {
            instance = newInstance;
        }
        public static void UnPlug(ObjectFactoryPlug newInstance)
        {
            if (newInstance != instance)
                return;

            instance = new ObjectFactory();
        }
        public static GalraLixCapableDevice NewGalraLixCapableDevice()
        {
            return instance.newGalraLixCapableDevice();
        }

        public GalraLixCapableDevice newGalraLixCapableDevice()
        {
            MasterIOBoardObjectFactory objectFactory = new MasterIOBoardObjectFactory();

            GalraLixCapableDeviceClass galraLixCapableDevice = new GalraLixCapableDeviceClass()
            {
                LightColorController = newLightColorControllerClass(),
                PersistentDataReader = newPersistentDataReaderClass(),
                PersistentDataWriter = newPersistentDataWriterClass(),
                FirmwareUpgrader = newFirmwareUpgraderClass(),
                ConnectionController = objectFactory.NewConnectionController(api),
                ModelProvider = ToolsObjectFactory.NewModelProvider(),
                ModelParser = Core.ObjectFactory.NewModelParser()
            };

            return galraLixCapableDevice;
        }

        private LightColorController newLightColorControllerClass()
        {
            return new LightColorControllerClass()
            {
                API = api
            };
        }

        private PersistentDataReader newPersistentDataReaderClass()
        {
            return new PersistentDataReaderClass()
            {
                API = api
            };
        }

        private PersistentDataWriter newPersistentDataWriterClass()
        {
            return new PersistentDataWriterClass()
            {
                API = api
            };
        }

        private FirmwareUpgrader newFirmwareUpgraderClass()
        {
            return new FirmwareUpgraderClass()
            {
                API = api
            };
        }

        private static APIClass newApiClass()
        {
            APIClass newAPI = new APIClass() 
            {
                HIDevice = newHIDDevice(),
                Watcher = newHIDDeviceWatcher()
            };
            // Watcher events are registered once, while the shared API is first created
            // statically.
            newAPI.RegisterForWatcherEvents();
            return newAPI;
        }

        private static Hid newHIDDevice()
        {
            return new Hid();
        }

        private static HIDDeviceWatcher newHIDDeviceWatcher()
        {
            MasterIOBoardObjectFactory objectFactory = new MasterIOBoardObjectFactory();
            HIDDeviceWatcherClass hidDeviceWatcherClass = new HIDDeviceWatcherClass(DeviceSettings.ProductId)
            {
                USBEventWatcher = objectFactory.NewUSBEventWatcherProvider()
            };

            return hidDeviceWatcherClass;
        }
    }
}
