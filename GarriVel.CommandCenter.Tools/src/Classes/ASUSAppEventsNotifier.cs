/*
 * Tells another process that the command center opened or closed by posting WM_COMMAND to the
 * window whose class and title are HCONTROLUSER. The window is looked up once, when the class is
 * loaded; if it was absent then, every post returns false and the lookup is never retried. The
 * appTitle argument is ignored, and PostMessage is virtual so it can be overridden.
 */
using GarriVel.Tools;
using System;

namespace GarriVel.CommandCenter.Tools.Classes
{
    public class ASUSAppEventsNotifier : AppEventsNotifier
    {
        private static readonly IntPtr driverProcessHandle = APILayer.FindWindow("HCONTROLUSER", "HCONTROLUSER");

        public bool SendAppOpenedMessage(string appTitle)
        {
            return this.PostMessage(UserDefinedWindowsMessages.CommandCenter_Opened);    
        }

        public bool SendAppClosedMessage(string appTitle)
        {
            return this.PostMessage(UserDefinedWindowsMessages.CommandCenter_Closed);
        }

        public virtual bool PostMessage(short param)
        {
            return (driverProcessHandle != IntPtr.Zero)
                && (APILayer.PostMessage(driverProcessHandle, UserDefinedWindowsMessages.WM_COMMAND,
                    MathUtils.MakeLong(UserDefinedWindowsMessages.COMMANDCENTER_EVENT, param), 0));
        }
    }
}
