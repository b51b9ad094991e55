/*
 * Tells up to two external driver helper windows that the command center opened or closed, by
 * posting a WM_COMMAND message to each window that was found. The static constructor looks up both
 * windows once and keeps their handles for the life of the process. A window that was absent then
 * is skipped on every later call. Each notification returns the outcome of the last post
 * attempted, or false when neither window was found.
 */
using System;

namespace GarriVel.CommandCenter.Tools
{
    public static class HLCommunication
    {
        static IntPtr hAsusDriverProcess = IntPtr.Zero;
        static IntPtr hQuantaDriverProcess = IntPtr.Zero;

        static HLCommunication()
        {
            hAsusDriverProcess = APILayer.FindWindow("HCONTROLUSER", "HCONTROLUSER");
            // A null class name matches this window by its title alone.
            hQuantaDriverProcess = APILayer.FindWindow(null, "LaunchManager");
        }

        public static bool PostMessageToHL_AppClosed()
        {
            bool result = false;

            if (hAsusDriverProcess != IntPtr.Zero)
            {
                result = PostMessageToHL(hAsusDriverProcess, UserDefinedWindowsMessages.CommandCenter_Closed); // App Closed
            }

            if (hQuantaDriverProcess != IntPtr.Zero)
            {
                result = PostMessageToHL(hQuantaDriverProcess, UserDefinedWindowsMessages.CommandCenter_Closed); // App Closed
            }

            return result;
        }

        public static bool PostMessageToHL_AppOpened()
        {
            bool result = false;

            if (hAsusDriverProcess != IntPtr.Zero)
            {
                result = PostMessageToHL(hAsusDriverProcess, UserDefinedWindowsMessages.CommandCenter_Opened); // App is Opened
            }

            if (hQuantaDriverProcess != IntPtr.Zero)
            {
                result = PostMessageToHL(hQuantaDriverProcess, UserDefinedWindowsMessages.CommandCenter_Opened); // App is Opened
            }

            return result;
        }

        private static bool PostMessageToHL(IntPtr Handle, short param)
        {
            // The event code and the opened or closed parameter are packed into one wParam value
            // by MakeLong, and lParam is 0.
            return (APILayer.PostMessage(Handle, UserDefinedWindowsMessages.WM_COMMAND, MathUtils.MakeLong(UserDefinedWindowsMessages.COMMANDCENTER_EVENT, param), 0));
        }
    }
}
