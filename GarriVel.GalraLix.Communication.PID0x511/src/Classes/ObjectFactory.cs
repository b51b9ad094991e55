/*
 * Builds the device object for the 0x511 board and gives one shared LightsAPI to every part of it.
 * The static NewGalraLixCapableDevice call goes through a replaceable instance, so Plug can swap
 * in another factory and UnPlug restores a fresh ObjectFactory. The shared API is made on first
 * use from a new Hid and the Watcher property. It then stays for the rest of the process, so every
 * device built later talks through the same API and watcher.
 */
using GarriVel.GalraLix.Communication.Core;
using MasterIOBoardObjectFactory = GarriVel.MasterIOBoard.Communication.Core.ObjectFactory;
using GarriVel.MasterIOBoard.Communication;
using ToolsObjectFactory = GarriVel.CommandCenter.Tools.Classes.ObjectFactory;

namespace GarriVel.GalraLix.Communication.PID0x511.Classes
{
    public class ObjectFactory : ObjectFactoryPlug
    {
        private static LightsAPI api;
        /// <summary>
        /// Starts as this class; after Plug replaces it, every later NewGalraLixCapableDevice call
        /// goes to the replacement.
        /// </summary>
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
            // Only the instance that is plugged in now can be removed; passing any other plug,
            // including a stale one, leaves the current one in place.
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
            // ConnectionController is built by the MasterIOBoard factory but gets the same shared
            // Api as the other four parts, while ModelProvider and ModelParser come from other
            // factories and take no API here.
            MasterIOBoardObjectFactory objectFactory = new MasterIOBoardObjectFactory();

            return new GalraLixCapableDeviceClass()
            {
                LightColorController = newLightColorControllerClass(),
                PersistentDataReader = newPersistentDataReaderClass(),
                PersistentDataWriter = newPersistentDataWriterClass(),
                FirmwareUpgrader = newFirmwareUpgraderClass(),
                ConnectionController = objectFactory.NewConnectionController(Api),
                ModelProvider = ToolsObjectFactory.NewModelProvider(),
                ModelParser = Core.ObjectFactory.NewModelParser()
            };
        }

        private LightColorController newLightColorControllerClass()
        {
            return new LightColorControllerClass()
            {
                API = Api
            };
        }

        private PersistentDataReader newPersistentDataReaderClass()
        {
            return new PersistentDataReaderClass()
            {
                API = Api
            };
        }

        private PersistentDataWriter newPersistentDataWriterClass()
        {
            return new PersistentDataWriterClass()
            {
                API = Api
            };
        }

        private FirmwareUpgrader newFirmwareUpgraderClass()
        {
            return new FirmwareUpgraderClass()
            {
                API = Api
            };
        }

        private static APIClass newApiClass()
        {
            APIClass newAPI = new APIClass() 
            {
                HIDevice = newHIDDevice(),
                Watcher = Watcher ?? (Watcher = newHIDDeviceWatcher())
            };
            // Watcher events are registered once, while the shared API is first created.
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
            return new HIDDeviceWatcherClass(DeviceSettings.ProductId)
            {
                USBEventWatcher = objectFactory.NewUSBEventWatcherProvider()
            };
        }
    }
}
