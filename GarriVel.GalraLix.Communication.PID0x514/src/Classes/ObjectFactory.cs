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
        private static LightsAPI api;
        private static ObjectFactoryPlug instance = new ObjectFactory();

        /// <summary>
        /// Watcher handed to the API this factory creates, set before the first device is made;
        /// without one, the WMI watcher for the board's product id.
        /// </summary>
        public static HIDDeviceWatcher Watcher { get; set; }

        /// <summary>
        /// Created with the first device, so a watcher handed in before that is the one it uses.
        /// </summary>
        private static LightsAPI Api
        {
            get
            {
                if (api == null)
                {
                    api = newApiClass();
                }
                return api;
            }
        }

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
                LightColorController = new LightColorControllerClass() { API = Api },
                PersistentDataReader = new PersistentDataReaderClass() { API = Api },
                PersistentDataWriter = new PersistentDataWriterClass() { API = Api },
                FirmwareUpgrader = new FirmwareUpgraderClass() { API = Api },
                ConnectionController = objectFactory.NewConnectionController(Api),
                ModelParser = Core.ObjectFactory.NewModelParser()
            };
        }

        private static APIClass newApiClass()
        {
            APIClass newAPI = new APIClass()
            {
                HIDevice = new Hid(),
                Watcher = Watcher ?? (Watcher = newHIDDeviceWatcher())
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
