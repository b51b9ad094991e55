using System;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.MasterIOBoard.Communication.PID0x513
{
    public class APIRepository : MarshalByRefObject
    {
        private API instance;
        /// <summary>
        /// Watcher handed to the API this repository creates; without one, the WMI watcher for
        /// the board's product id.
        /// </summary>
        public HIDDeviceWatcher Watcher { get; set; }
        /// <summary>
        /// Created on first access and cached for the repository's lifetime.
        /// </summary>
        public API Instance => instance != null ? instance : (instance = NewInstance());

        private API NewInstance()
        {
            var api = new APIClass
            {
                HIDevice = newHIDDevice(),
                Watcher = Watcher ?? newHIDDeviceWatcher()
            };

            // Registration happens only after the initializer has assigned HIDevice and Watcher.
            api.RegisterForWatcherEvents();
            return api;
        }

        private Hid newHIDDevice()
        {
            return new Hid();
        }

        private HIDDeviceWatcher newHIDDeviceWatcher()
        {
            var objectFactory = new Core.ObjectFactory();

            return new HIDDeviceWatcherClass(DeviceSettings.ProductId)
            {
                USBEventWatcher = objectFactory.NewUSBEventWatcherProvider()
            };
        }

        /// <summary>
        /// Null gives an unlimited remoting lease, so the object is not collected while other
        /// AppDomains hold it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
