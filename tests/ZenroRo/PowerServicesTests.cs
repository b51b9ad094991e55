using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using GarriVel.Stubs.ZenroRoWmi;
using GarriVel.ZenroRo.Domain;
using GarriVel.ZenroRo.Domain.impl;
using Xunit;

namespace GarriVel.Tests.ZenroRo
{
    [Collection("native state")]
    public class PowerServicesTests : ZenroRoState
    {
        static readonly Guid PasswordOnWake = new Guid("0e796bdb-100d-47d6-a2d5-f7d2daa51f51");

        [Fact]
        public void WithoutUacThePasswordOnWakeIsWrittenDirectly()
        {
            var manager = ClassFactory.newPowerPlanManager();
            Assert.False(manager.IsUACEnabled);
            var password = setting(manager, PasswordOnWake);
            Assert.True(password.Enabled);
            password.CurrentACIndex = 0;
            manager.updateSetting(password);
            manager.update();
            Assert.Equal(0, setting(ClassFactory.newPowerPlanManager(), PasswordOnWake).CurrentACIndex);
        }

        [Fact]
        public void UnderUacThePasswordOnWakeIsWrittenThroughTheElevatedComWriter()
        {
            Environment.SetEnvironmentVariable("POWRPROF_UAC", "1");
            var manager = ClassFactory.newPowerPlanManager();
            Assert.True(manager.IsUACEnabled);
            var password = setting(manager, PasswordOnWake);
            Assert.False(password.Enabled);

            ((IUacAware)manager).elevateUAC();
            Assert.True(password.Enabled);
            password.CurrentDCIndex = 0;
            manager.updateSetting(password);
            manager.update();
            Assert.Equal(0, setting(ClassFactory.newPowerPlanManager(), PasswordOnWake).CurrentDCIndex);
        }

        [Fact]
        public void APlanCreatedAfterElevationWritesThePasswordOnWakeThroughTheElevatedComWriter()
        {
            Environment.SetEnvironmentVariable("POWRPROF_UAC", "1");
            var manager = ClassFactory.newPowerPlanManager();
            ((IUacAware)manager).elevateUAC();
            manager.SelectedPlan = manager.create(Personality.PowerSaver, "Travel");
            var password = setting(manager, PasswordOnWake);
            password.CurrentDCIndex = 0;
            manager.updateSetting(password);
            manager.update();

            var again = ClassFactory.newPowerPlanManager();
            again.SelectedPlan = plan(again, manager.SelectedPlan.Id);
            Assert.Equal(0, setting(again, PasswordOnWake).CurrentDCIndex);
        }

        class HostWindow : IWindow
        {
            public WindowEventHandler Hook;
            public IntPtr CoreHandle { get { return new IntPtr(0x1234); } }
            public void RegisterEventHandler(IntPtr handle, WindowEventHandler function) { Hook = function; }
            public void refresh() { }

            /// <summary>
            /// WM_POWERBROADCAST as the system sends it: PBT_POWERSETTINGCHANGE with a
            /// POWERBROADCAST_SETTING, or PBT_APMPOWERSTATUSCHANGE.
            /// </summary>
            public void send(int pbt, Guid setting, byte[] data)
            {
                IntPtr message = Marshal.AllocHGlobal(20 + data.Length);
                Marshal.Copy(setting.ToByteArray(), 0, message, 16);
                Marshal.WriteInt32(message, 16, data.Length);
                Marshal.Copy(data, 0, message + 20, data.Length);
                bool handled = false;
                Hook(CoreHandle, 0x0218, new IntPtr(pbt), message, ref handled);
                Marshal.FreeHGlobal(message);
            }
        }

        [Fact]
        public void PowerEventsReachTheirCallbacks()
        {
            var window = new HostWindow();
            var watcher = ClassFactory.newSettingsWatcher(window);
            int battery = -1, source = -1, statusChanges = 0;
            Guid personality = Guid.Empty;
            watcher.add(Settings.BatteryRemaining, s => battery = s.CurrentIndex);
            watcher.add(Settings.PowerSource, s => source = s.CurrentIndex);
            watcher.add(Settings.Personality, s => personality = s.Id);
            watcher.add(Settings.PowerStatusChange, s => statusChanges++);
            watcher.start();
            Assert.True(watcher.isRunning);

            window.send(0x8013, Settings.BatteryRemaining, BitConverter.GetBytes(42));
            window.send(0x8013, Settings.PowerSource, BitConverter.GetBytes(1));
            window.send(0x8013, Settings.Personality, Personality.PowerSaver.Id.ToByteArray());
            window.send(0xA, Guid.Empty, new byte[0]);
            Assert.Equal(42, battery);
            Assert.Equal(1, source);
            Assert.Equal(Personality.PowerSaver.Id, personality);
            Assert.Equal(1, statusChanges);
            watcher.stop();
            Assert.False(watcher.isRunning);
        }

        static bool waitFor(string expected)
        {
            for (int i = 0; i < 50; i++, Thread.Sleep(100))
                if (File.Exists(ZenroRoWmiAPI.BrightnessFile) && File.ReadAllText(ZenroRoWmiAPI.BrightnessFile) == expected)
                    return true;
            return false;
        }

        [Fact]
        public void TheDisplayDimsAfterTheIdleTimeAndShinesOnInput()
        {
            var dimmer = ClassFactory.newDimController(60, 3);
            Environment.SetEnvironmentVariable("USER32_IDLE_SECONDS", "61");
            dimmer.start();
            try
            {
                Assert.True(waitFor("7"));
                Environment.SetEnvironmentVariable("USER32_IDLE_SECONDS", "0");
                Assert.True(waitFor("policy"));
            }
            finally { dimmer.stop(); }

            Environment.SetEnvironmentVariable("WMI_CLASSES", "Win32_Battery");
            var undimmable = ClassFactory.newDimController(60, 3);
            Assert.False(undimmable.CanDim);
            undimmable.start();
            Assert.False(undimmable.isRunning);
        }

        [Fact]
        public void EventsAreWrittenToTheLog()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + stubDir);
            try
            {
                ClassFactory.newLog().write("Power plan activated");
                var entries = Directory.GetFiles(Path.Combine(stubDir, "AWPowerLog"), "*.log");
                Assert.Contains(entries, f => File.ReadAllText(f).Contains("Power plan activated"));
            }
            finally { Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null); }
        }
    }
}
