/*
 * Watches two named system events on a background thread and raises a .NET event each time one is
 * signalled. StartMonitoring creates the events and the thread. StopMonitoring signals stop, waits
 * for the thread and closes the events. Each call does nothing if monitoring is already in that
 * state. Handlers run on the watcher thread, so any UI work in them must be marshalled to the
 * dispatcher.
 */
using System;
using System.Threading;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
    /// <summary>
    /// Tells the editor when the lighting system is being updated (the named events
    /// GALRALIX_UPDATE_STARTED and GALRALIX_UPDATE_ENDED), so it can wait meanwhile.
    /// </summary>
    public class EditorEventManager
    {
        public const string UpdateStartedEvent = "GALRALIX_UPDATE_STARTED";
        public const string UpdateEndedEvent = "GALRALIX_UPDATE_ENDED";

        private NamedEvent started;
        private NamedEvent ended;
        private ManualResetEvent stop;
        private Thread thread;

        public event EventHandler UpdateSystemStartedArrived;
        public event EventHandler UpdateSystemEndedArrived;

        public void StartMonitoring()
        {
            if (thread != null) return;
            started = new NamedEvent(UpdateStartedEvent, false, false);
            ended = new NamedEvent(UpdateEndedEvent, false, false);
            stop = new ManualResetEvent(false);
            thread = new Thread(watch) { IsBackground = true, Name = "GalraLix editor events" };
            thread.Start();
        }

        public void StopMonitoring()
        {
            if (thread == null) return;
            stop.Set();
            // Calling this from a handler of either event would make the watcher thread wait on
            // itself.
            thread.Join();
            thread = null;
            started.Close();
            ended.Close();
        }

        private void watch()
        {
            // WaitAny reports the lowest index when several handles are signalled. Because stop is
            // placed first, it ends the loop before any pending update event is raised.
            var handles = new[] { stop, started.WaitHandle, ended.WaitHandle };
            while (true)
            {
                switch (WaitHandle.WaitAny(handles))
                {
                    case 0:
                        return;
                    case 1:
                        if (UpdateSystemStartedArrived != null) UpdateSystemStartedArrived(this, EventArgs.Empty);
                        break;
                    case 2:
                        if (UpdateSystemEndedArrived != null) UpdateSystemEndedArrived(this, EventArgs.Empty);
                        break;
                }
            }
        }
    }
}
