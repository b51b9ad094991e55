/*
 * Contract for announcing that the application opened or closed; each method reports success.
 */
namespace GarriVel.CommandCenter.Tools
{
    public interface AppEventsNotifier
    {
        bool SendAppOpenedMessage(string appTitle);

        bool SendAppClosedMessage(string appTitle);
    }
}
