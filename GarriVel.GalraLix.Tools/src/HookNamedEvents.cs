/*
 * Each Send method signals one of five system-wide events, named by the constants below, through
 * one shared helper that creates or opens the event by name and sets it.
 */
namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// Commands to the application hook managers (GalraLixHook32Mngr/GalraLixHook64Mngr), which
    /// wait on these named events and report the focused application back by WM_COPYDATA.
    /// </summary>
    public static class HookNamedEvents
    {
        /// <summary>
        /// The managers find these events by exactly these names, so renaming one cuts that command
        /// off.
        /// </summary>
        public const string StartHook = "GALRALIX_HOOK_START";
        public const string StopHook = "GALRALIX_HOOK_STOP";
        public const string EnableHook = "GALRALIX_HOOK_ENABLE";
        public const string DisableHook = "GALRALIX_HOOK_DISABLE";
        public const string ShutdownHook = "GALRALIX_HOOK_SHUTDOWN";

        public static void SendStartHookNotification()
        {
            send(StartHook);
        }

        public static void SendStopHookNotification()
        {
            send(StopHook);
        }

        public static void SendEnableHookNotification()
        {
            send(EnableHook);
        }

        public static void SendDisableHookNotification()
        {
            send(DisableHook);
        }

        public static void SendShutdownHookNotification()
        {
            send(ShutdownHook);
        }

        private static void send(string name)
        {
            // The event is auto-reset and starts unset, so one waiting thread is released; with no
            // waiter it stays set until one arrives.
            new NamedEvent(name, false, false).Set();
        }
    }
}
