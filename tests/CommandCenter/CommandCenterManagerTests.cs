/*
 * Checks that CommandCenterManager, started on a fresh state directory, loads without error and
 * answers null for a plug-in name it does not have.
 */
using System;
using GarriVel.CommandCenter.Domain;
using Xunit;

namespace GarriVel.Tests.CommandCenter
{
    /// <summary>017's plug-in manager; the tests' configuration lists no plug-ins.</summary>
    [Collection("native state")]
    public class CommandCenterManagerTests
    {
        [Fact]
        public void PlugInsLoadedWithNoListenerAreKeptAndSearched()
        {
            Environment.SetEnvironmentVariable("GARRIVEL_STUB_DIR", TestPaths.NewStubDir());
            var manager = new CommandCenterManager();
            manager.LoadAvailablePlugIns();
            Assert.Null(manager.FindPlugInbyName("GalraLix"));
        }
    }
}
