/*
 * Builds GalraLix capable devices for the 0x516 board through a replaceable static instance.
 * NewGalraLixCapableDevice delegates to whichever factory is plugged in, and the default factory
 * wires every component to a single static APIClass. Plug swaps the instance, and UnPlug restores
 * a fresh default only when it is given the currently plugged one.
 */
using GarriVel.GalraLix.Communication.Core;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Communication.PID0x516.Classes
{
    public class ObjectFactory : ObjectFactoryPlug
    {
        #region Static
        private static ObjectFactoryPlug instance = new ObjectFactory();

        public static void Plug(ObjectFactoryPlug newInstance)
        {
            instance = newInstance;
        }

        /// <summary>
        /// A factory that is not the current one is ignored, so unplugging an instance that was
        /// already replaced leaves the newer one in place.
        /// </summary>
        public static void UnPlug(ObjectFactoryPlug newInstance)
        {
            if (newInstance != instance)
            {
                return;
            }
            instance = new ObjectFactory();
        }

        public static GalraLixCapableDevice NewGalraLixCapableDevice()
        {
            return instance.newGalraLixCapableDevice();
        }
        #endregion

        #region Fields
        /// <summary>
        /// Because it is static, every device built by any ObjectFactory shares one APIClass and
        /// therefore one HID handle, writeMode and plug state.
        /// </summary>
        private static readonly LightsAPI api = new APIClass();
        #endregion

        #region Methods

        public GalraLixCapableDevice newGalraLixCapableDevice()
        {
            // The connection controller comes from the MasterIOBoard core factory but receives the
            // same api as the other components.
            var objectFactory = new MasterIOBoard.Communication.Core.ObjectFactory();

            return new GalraLixCapableDeviceClass
            {
                LightColorController = newLightColorControllerClass(),
                PersistentDataReader = newPersistentDataReaderClass(),
                PersistentDataWriter = newPersistentDataWriterClass(),
                FirmwareUpgrader = newFirmwareUpgraderClass(),

                ConnectionController = objectFactory.NewConnectionController(api)
            };
        }

        #region NewObjects

        private LightColorController newLightColorControllerClass()
        {
            return new LightColorControllerClass
            {
                API = api
            };
        }

        private PersistentDataReader newPersistentDataReaderClass()
        {
            return new PersistentDataReaderClass
            {
                API = api
            };
        }

        private PersistentDataWriter newPersistentDataWriterClass()
        {
            return new PersistentDataWriterClass
            {
                API = api
            };
        }

        private FirmwareUpgrader newFirmwareUpgraderClass()
        {
            return new FirmwareUpgraderClass
            {
                API = api
            };
        }
        #endregion
        #endregion
    }
}
