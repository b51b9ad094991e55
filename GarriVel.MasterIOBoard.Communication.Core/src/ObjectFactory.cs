/*
 * Creates the concrete classes behind the interfaces, so callers depend only on those.
 * NewConnectionController stores the given LightsAPI unchecked on the controller.
 */
using GarriVel.MasterIOBoard.Communication.Core.Classes;

namespace GarriVel.MasterIOBoard.Communication.Core
{
    public class ObjectFactory
    {
        public USBEventWatcherProvider NewUSBEventWatcherProvider()
        {
            return new USBEventWatcherProviderClass();
        }

        public ConnectionController NewConnectionController(LightsAPI api)
        {
            ConnectionControllerClass connection = new ConnectionControllerClass();

            connection.API = api;

            return connection;
        }
    }
}
