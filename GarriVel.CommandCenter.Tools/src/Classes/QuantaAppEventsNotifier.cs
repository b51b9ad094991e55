using System;

namespace GarriVel.CommandCenter.Tools.Classes
{
    /// <summary>
    /// Notifies the vendor driver window of app open (1) and close (0).
    /// </summary>
    public class QuantaAppEventsNotifier : AppEventsNotifier {
        /// <summary>
        /// Looked up once when the type initializes; if the window appears later, every post fails.
        /// </summary>
        private static readonly IntPtr driverProcessHandle = APILayer.FindWindow(null, "LaunchManager");

        public bool SendAppOpenedMessage(string appTitle) {
            return PostMessage(UserDefinedWindowsMessages.CommandCenter_Opened);
        }

        public bool SendAppClosedMessage(string appTitle) {
            return PostMessage(UserDefinedWindowsMessages.CommandCenter_Closed);
        }

        public virtual bool PostMessage(short param) {
            // wParam carries the Command Center event in the low word and the open or close flag in
            // the high word.
            return driverProcessHandle != IntPtr.Zero &&
                   APILayer.PostMessage(driverProcessHandle, UserDefinedWindowsMessages.WM_COMMAND, MathUtils.MakeLong(UserDefinedWindowsMessages.COMMANDCENTER_EVENT, param), 0);
        }
    }
}
