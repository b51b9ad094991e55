/*
 * The standard Win32 power broadcast message and its suspend and automatic-resume event codes.
 */
namespace GarriVel.CommandCenter.Tools
{
    public static class WindowsMessagesIDs
    {
        public const int WM_POWERBROADCAST = 0x0218;
        public const int PBT_APMSUSPEND = 0x0004;
        public const int PBT_APMRESUMEAUTOMATIC = 0x0012;
    }

}
