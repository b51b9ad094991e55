/*
 * Checks Command Center providers against registry values and environment variables that the tests
 * set. It covers the board-backed model reader, the manufacturer mapping, the chassis image name,
 * the installed program folder, the update-check settings and the launcher of required programs.
 * Registry values go through a disposable Machine, and each test clears what it set so the next
 * test starts from the same state.
 */
using System;
using System.Diagnostics;
using System.IO;
using GarriVel.CommandCenter.Tools;
using GarriVel.CommandCenter.Tools.Classes;
using Microsoft.Win32;
using Xunit;

namespace GarriVel.Tests.CommandCenterTools
{
    /// <summary>
    /// The shared "native state" collection makes xUnit run these tests one at a time with the
    /// other classes that change the same variables and keys.
    /// </summary>
    [Collection("native state")]
    public class ProvidersTests
    {
        private const string GalraLixKey = @"Software\Cyberel\Cyberel GalraLix";

        [Fact]
        public void BoardModelFallsBackToWmiAndAnAlxRegistryModelPrevails()
        {
            using (var machine = new Machine())
            {
                Environment.SetEnvironmentVariable("WMI_Win32_ComputerSystem_Model", "M17x");
                machine.Set(Registry.LocalMachine, GalraLixKey, "Model", "M17x");
                // The delegate captures this variable, so flipping it later changes what the board
                // reports on the next call without building a new provider.
                bool boardAnswers = false;
                var provider = (ModelProviderWithBoardSupportClass)ObjectFactory.NewModelProviderWithBoardSupportClass(
                    delegate(out string model) { model = "M18x"; return boardAnswers; });
                provider.WMIModelReader = new GarriVel.Stubs.Wmi.ModelReader();
                string read;

                // With the board silent, the method returns false and gives back M17x, the value
                // set both in WMI and in the registry.
                Assert.False(provider.ReadRealtimeModelAndSyncWithRegistryValueIfNeeded(out read));
                Assert.Equal("M17x", read);

                boardAnswers = true;
                // Now the board answers M18x but the registry holds ALX: the call returns true and
                // ALX prevails over the board's answer.
                machine.Set(Registry.LocalMachine, GalraLixKey, "Model", "ALX");
                Assert.True(provider.ReadRealtimeModelAndSyncWithRegistryValueIfNeeded(out read));
                Assert.Equal("ALX", read);
                machine.Clear(Registry.LocalMachine, GalraLixKey, "Model");
            }
        }

        [Theory]
        [InlineData("Dell Inc.", Manufacturer.Dell)]
        [InlineData("Cyberel", Manufacturer.Cyberel)]
        [InlineData(null, Manufacturer.Unknown)]
        public void ManufacturerIsDellOnlyForDellInc(string wmiManufacturer, Manufacturer expected)
        {
            // Setting a variable to null removes it, so the third case reports no manufacturer at
            // all and gets Unknown.
            Environment.SetEnvironmentVariable("WMI_Win32_ComputerSystem_Manufacturer", wmiManufacturer);
            var provider = (ManufacturerProviderClass)ObjectFactory.NewManufacturerProvider();
            provider.ManufacturerReader = new GarriVel.Stubs.Wmi.ManufacturerReader();
            Assert.Equal(expected, provider.Manufacturer);
        }

        [Fact]
        public void ImageNameJoinsChassisColorModelAndType()
        {
            using (var machine = new Machine())
            {
                machine.Set(Registry.LocalMachine, @"Software\Cyberel\System", "ChassisColor", "Red");
                // The name is the colour in lower case, then the model, then the image type, then
                // ".png": Red, m17x and System give redm17xSystem.png.
                Assert.Equal("redm17xSystem.png", ObjectFactory.NewImageNameFormatter().ToString(ImageType.System, "m17x"));
                machine.Clear(Registry.LocalMachine, @"Software\Cyberel\System", "ChassisColor");
                // Without a ChassisColor value the formatter returns an empty string rather than a
                // name missing its colour.
                Assert.Equal("", ObjectFactory.NewImageNameFormatter().ToString(ImageType.System, "m17x"));
            }
        }

        [Fact]
        public void CommandCenterPathIsTheFolderOfTheInstalledProgram()
        {
            using (var machine = new Machine())
            {
                machine.Set(Registry.LocalMachine, @"Software\Cyberel\Command Center", "S1_KEY", "/opt/Command Center/CommandCenter.exe");
                // The registry value holds the executable's full path; the property keeps only its
                // folder.
                Assert.Equal("/opt/Command Center", PathProvider.CommandCenterPath);
                machine.Clear(Registry.LocalMachine, @"Software\Cyberel\Command Center", "S1_KEY");
            }
        }

        [Fact]
        public void UpdateTimeFrameKeepsDaysAndLastCheckInTheRegistry()
        {
            var timeFrame = new CommandCenterUpdateTimeFrame();
            // OpenSubKey returns null for a missing key, hence the check; DeleteValue with false
            // ignores a missing value.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Cyberel\Command Center", true))
                if (key != null)
                    key.DeleteValue("DaysToNotifyUpdate", false);
            Assert.Equal(31, timeFrame.GetNotificationDays());

            var checkedOn = new DateTime(2026, 3, 4, 5, 6, 7);
            timeFrame.SetNotificationDays(7);
            timeFrame.SetLastCheckDate(checkedOn);
            // Fresh instances read the values back, so they must have been stored in the registry
            // and not kept in the first instance.
            Assert.Equal(7, new CommandCenterUpdateTimeFrame().GetNotificationDays());
            Assert.Equal(checkedOn, new CommandCenterUpdateTimeFrame().GetLastCheckDate());
        }

        [Fact]
        public void LauncherStartsOnlyProgramsNotRunningAndWaitsTheirDelay()
        {
            string dir = TestPaths.NewStubDir();
            // This script is named after the test's own process, so the launcher sees it as
            // already running and must not start it.
            string running = Path.Combine(dir, Process.GetCurrentProcess().ProcessName + ".exe");
            string helper = Path.Combine(dir, "garrivel-helper.exe");
            foreach (string program in new[] { running, helper })
            {
                File.WriteAllText(program, "#!/bin/sh\ntouch \"$0.started\"\n");
                Process.Start("chmod", "+x \"" + program + "\"").WaitForExit();
            }

            var watch = Stopwatch.StartNew();
            // The " /d:400" suffix gives the helper a 400 ms delay that the launcher waits out
            // before returning.
            new RequiredApplicationsLauncherApp(new System.Collections.Generic.List<string> { running, helper + " /d:400" }).LaunchApplications();

            Assert.True(watch.ElapsedMilliseconds >= 400);
            // The helper may still be starting when the launcher returns, so its marker file is
            // checked only after 300 ms.
            System.Threading.Thread.Sleep(300);
            Assert.True(File.Exists(helper + ".started"));
            Assert.False(File.Exists(running + ".started"));
        }
    }
}
