/*
 * Holds one shared instance that passes app opened and closed notices, keyed by app title, to a
 * notifier that ObjectFactory builds when the instance is created. Each call returns that
 * notifier's success flag.
 */
using GarriVel.CommandCenter.Tools.Classes;

namespace GarriVel.CommandCenter.Tools
{
    public class AppEventsCommunicationService {
        
        private AppEventsCommunicationService() { }

        public static AppEventsCommunicationService Instance = new AppEventsCommunicationService();

        public AppEventsNotifier AppEventsNotifier = ObjectFactory.NewAppEventsNotifier();

        public bool SendAppOpenedMessage(string appTitle) {
            return AppEventsNotifier.SendAppOpenedMessage(appTitle);
        }

        public bool SendAppClosedMessage(string appTitle) {
            return AppEventsNotifier.SendAppClosedMessage(appTitle);
        }
    }
}
