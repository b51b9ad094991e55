/*
 * xUnit tests for BiosSupportAPIClass. Its native calls keep their state in a fresh directory
 * named by GARRIVEL_STUB_DIR, and CCBIOS_FAIL makes them fail. The tests share the "native state"
 * collection, so xUnit does not run them alongside the other tests in it while they change
 * environment variables for the whole process.
 */
using System;
using GarriVel.Tools.CCBiosSupport.COM;
using Xunit;

namespace GarriVel.Tests.Bios
{
    [Collection("native state")]
    public class BiosSupportAPIClassTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with its own directory
        /// and with failure switched off.
        /// </summary>
        public BiosSupportAPIClassTests()
        {
            Environment.SetEnvironmentVariable("GARRIVEL_STUB_DIR", TestPaths.NewStubDir());
            Environment.SetEnvironmentVariable("CCBIOS_FAIL", null);
        }

        /// <summary>
        /// Clears the failure switch so it does not leak into the next test.
        /// </summary>
        public void Dispose() => Environment.SetEnvironmentVariable("CCBIOS_FAIL", null);

        [Fact]
        public void StealthModeAndBatteryChargingAreSetAndReadBack()
        {
            var api = new BiosSupportAPIClass();
            Assert.False(api.GetStealthModeState());
            Assert.True(api.SetStealthModeState(true));
            Assert.True(api.GetStealthModeState());
            Assert.True(api.SetBatteryChargingDisable(true));
            // A second instance reads the value back, which shows the state outlives the object
            // that set it.
            Assert.True(new BiosSupportAPIClass().GetBatteryChargingDisable());
            Assert.True(api.SetBatteryChargingDisable(false));
            Assert.False(api.GetBatteryChargingDisable());
        }

        [Fact]
        public void KeyboardPresenceAndRunningStateAnswerTrue()
        {
            var api = new BiosSupportAPIClass();
            Assert.True(api.HasIluminatedKeyboard());
            Assert.True(api.SetApplicationRunningState("Command Center", true));
        }

        [Fact]
        public void FailingNativeCallsAnswerFalse()
        {
            var api = new BiosSupportAPIClass();
            Assert.True(api.SetStealthModeState(true));
            // Failure is switched on only after a successful set, so the false answers that follow
            // come from the failure and not from state that was never set.
            Environment.SetEnvironmentVariable("CCBIOS_FAIL", "1");
            Assert.False(api.GetStealthModeState());
            Assert.False(api.SetBatteryChargingDisable(true));
            Assert.False(api.HasIluminatedKeyboard());
            Assert.False(api.SetApplicationRunningState("Command Center", true));
        }
    }
}
