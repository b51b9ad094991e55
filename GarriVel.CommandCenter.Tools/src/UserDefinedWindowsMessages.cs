/*
 * WM_COMMAND is the standard Win32 command message. ASUSAppEventsNotifier combines
 * COMMANDCENTER_EVENT with CommandCenter_Opened or CommandCenter_Closed to form its payload.
 */
namespace GarriVel.CommandCenter.Tools
{
    public static class UserDefinedWindowsMessages
    {
        public const uint WM_COMMAND = 0x0111;
        public const short STEALTHMODE_EVENT = 1327;
        public const short STEALTHMODE_ON = 1;
        public const short STEALTHMODE_OFF = 0;
        public const short COMMANDCENTER_EVENT = 1326;
        public const short CommandCenter_Opened = 1;
        public const short CommandCenter_Closed = 0;
    }
}
