/*
 * Checks that EventManager turns named system events into its ConfigurationUpdated and
 * RefreshControllerStatus callbacks. AutoResetEvents hand each callback back to the test thread.
 * Every wait has a timeout, so a missing callback fails the test instead of hanging it.
 */
using System.Threading;
using GarriVel.GalraLix.Tools;
using Xunit;

namespace GarriVel.Tests.GalraLix
{
    public class EventManagerTests
    {
        [Fact]
        public void EditorThemeNoticeAndTesterRequestsReachTheController()
        {
            var manager = new EventManager();
            var updated = new AutoResetEvent(false);
            var status = new AutoResetEvent(false);
            bool? enabled = null;
            manager.ConfigurationUpdated += () => updated.Set();
            manager.RefreshControllerStatus += e => { enabled = e; status.Set(); };
            try
            {
                // The editor's notice is ignored until monitoring starts.
                new NamedEvent(EventManager.ConfigurationUpdatedEvent, true, false).Set();
                // 300 ms without a callback is taken as proof that the notice was not delivered.
                Assert.False(updated.WaitOne(300));
                manager.StartMonitoringEvents();
                new NamedEvent(EventManager.ConfigurationUpdatedEvent, true, false).Set();
                Assert.True(updated.WaitOne(2000));

                new ControllerStatusEventManager().Disable();
                Assert.True(status.WaitOne(2000));
                Assert.False(enabled);
                // The status sent after this call still arrives, so StopMonitoringEvents leaves
                // the controller-status path running; only StopMonitoring in the finally block
                // ends it.
                manager.StopMonitoringEvents();
                new ControllerStatusEventManager().Enable();
                Assert.True(status.WaitOne(2000));
                Assert.True(enabled);
            }
            finally
            {
                manager.StopMonitoring();
            }
        }
    }
}
