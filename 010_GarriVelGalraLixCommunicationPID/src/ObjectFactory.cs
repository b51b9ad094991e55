using GarriVel.GalraLix.Communication.Core;
using MasterIOBoardObjectFactory = GarriVel.MasterIOBoard.Communication.Core.ObjectFactory;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Communication.PID0x514.Classes
{
    /// <summary>
    /// Every part built here shares one static LightsAPI, so all devices made by this factory use
    /// the same HID connection and watcher.
    /// </summary>
    public class ObjectFactory : ObjectFactoryPlug
    {
        private static readonly LightsAPI api = newApiClass();
        private static ObjectFactoryPlug instance = new ObjectFactory();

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

            return new GalraLixCapableDeviceClass()
            {
                LightColorController = new LightColorControllerClass() { API = api },
                PersistentDataReader = new PersistentDataReaderClass() { API = api },
                PersistentDataWriter = new PersistentDataWriterClass() { API = api },
                FirmwareUpgrader = new FirmwareUpgraderClass() { API = api },
                ConnectionController = objectFactory.NewConnectionController(api),
                ModelParser = Core.ObjectFactory.NewModelParser()
            };
        }

        private static APIClass newApiClass()
        {
            APIClass newAPI = new APIClass()
            {
                HIDevice = new Hid(),
                Watcher = newHIDDeviceWatcher()
            };
            newAPI.RegisterForWatcherEvents();
            return newAPI;
        }

        private static HIDDeviceWatcher newHIDDeviceWatcher()
        {
            MasterIOBoardObjectFactory objectFactory = new MasterIOBoardObjectFactory();
            return new HIDDeviceWatcherClass(DeviceSettings.ProductId)
            {
                USBEventWatcher = objectFactory.NewUSBEventWatcherProvider()
            };
        }
    }
}
