/*
 * Runs one background thread from construction that waits on a stop signal and five named
 * cross-process events, and turns each signal into a .NET event. Handlers therefore run on that
 * thread, not the UI thread. An instance flag gates theme and e-mail notices, a static flag shared
 * by all instances further gates e-mail notices, and controller status requests always pass.
 * StopMonitoring ends the thread and waits for it, so calling it from a handler would block
 * forever.
 */
using System.Threading;

namespace GarriVel.GalraLix.Tools
{
    /// <summary>
    /// The controller's listener for the named events of the other lighting programs: the
    /// editor's new active theme (CONFIGURATION_UPDATED), new and read e-mail notices, and the
    /// tester's disable/enable requests. Status requests are heard from construction until
    /// StopMonitoring; theme and e-mail notices only between StartMonitoringEvents and
    /// StopMonitoringEvents, and e-mail notices only while e-mail monitoring is on.
    /// </summary>
    public class EventManager
    {
        public const string ConfigurationUpdatedEvent = "CONFIGURATION_UPDATED";
        public const string NewEmailEvent = "GALRALIX_NEW_EMAIL";
        public const string NoEmailsEvent = "GALRALIX_NO_EMAILS";

        /// <summary>
        /// Static, so one switch covers every EventManager. It is volatile because the watcher
        /// thread reads it while other threads write it.
        /// </summary>
        private static volatile bool monitoringEMail;

        private readonly NamedEvent configurationUpdated = new NamedEvent(ConfigurationUpdatedEvent, true, false);
        private readonly NamedEvent newEmail = new NamedEvent(NewEmailEvent, false, false);
        private readonly NamedEvent noEmails = new NamedEvent(NoEmailsEvent, false, false);
        private readonly NamedEvent disableController = new NamedEvent(ControllerStatusEventManager.DisableController, false, false);
        private readonly NamedEvent enableController = new NamedEvent(ControllerStatusEventManager.EnableController, false, false);
        /// <summary>
        /// Placed first in the wait array. WaitAny reports the lowest signalled index, so a stop
        /// request wins over any pending event.
        /// </summary>
        private readonly ManualResetEvent stop = new ManualResetEvent(false);
        private readonly Thread thread;
        private volatile bool monitoringEvents;

        public event OnNewEmailEventHandler NewEmail;
        public event OnNewEmailEventHandler NoEmails;
        public event RefreshControllerStatusHandler RefreshControllerStatus;
        public event ConfigurationUpdatedEventHandler ConfigurationUpdated;

        public EventManager()
        {
            // A background thread, so it does not keep the process alive if StopMonitoring is
            // never called.
            thread = new Thread(watch) { IsBackground = true, Name = "GalraLix events" };
            thread.Start();
        }

        public static bool MonitoringEMail
        {
            get { return monitoringEMail; }
        }

        public static void StartMonitoringEMail()
        {
            monitoringEMail = true;
        }

        public static void StopMonitoringEMail()
        {
            monitoringEMail = false;
        }

        public void StartMonitoringEvents()
        {
            monitoringEvents = true;
        }

        public void StopMonitoringEvents()
        {
            monitoringEvents = false;
        }

        public void StopMonitoring()
        {
            StopMonitoringEvents();
            stop.Set();
            // After Join returns, no more events are raised from this manager.
            thread.Join();
        }

        private void watch()
        {
            var handles = new[] { stop, configurationUpdated.WaitHandle, newEmail.WaitHandle, noEmails.WaitHandle,
                disableController.WaitHandle, enableController.WaitHandle };
            while (true)
            {
                switch (WaitHandle.WaitAny(handles))
                {
                    case 0:
                        return;
                    case 1:
                        // Cleared before the handler runs, so a signal arriving during the handler
                        // is still seen by the next wait.
                        configurationUpdated.Reset();
                        if (monitoringEvents && ConfigurationUpdated != null) ConfigurationUpdated();
                        break;
                    case 2:
                        // Both the instance and the static flag must be on for either e-mail
                        // notice to reach subscribers.
                        if (monitoringEvents && monitoringEMail && NewEmail != null) NewEmail();
                        break;
                    case 3:
                        if (monitoringEvents && monitoringEMail && NoEmails != null) NoEmails();
                        break;
                    case 4:
                        // Disable maps to false and enable to true. Neither is gated by the
                        // monitoring flags.
                        if (RefreshControllerStatus != null) RefreshControllerStatus(false);
                        break;
                    case 5:
                        if (RefreshControllerStatus != null) RefreshControllerStatus(true);
                        break;
                }
            }
        }
    }
}
