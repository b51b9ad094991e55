/*
 * Reports the open or closed state, together with the title, through
 * BiosSupportAPI.SetApplicationRunningState and returns its result. BiosSupportAPI must be set
 * before either call.
 */
using GarriVel.Tools;
using GarriVel.Tools.CCBiosSupport.COM;

namespace GarriVel.CommandCenter.Tools.Classes
{
    public class WMIAppEventsNotifier : AppEventsNotifier
    {
        public BiosSupportAPI BiosSupportAPI { get; set; }

        public bool SendAppOpenedMessage(string appTitle)
        {
            return this.BiosSupportAPI.SetApplicationRunningState(appTitle, true);
        }

        public bool SendAppClosedMessage(string appTitle)
        {
            return this.BiosSupportAPI.SetApplicationRunningState(appTitle, false);
        }
    }
}
