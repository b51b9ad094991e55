/*
 * Runs the thermal controller once for the class on the 0x513 board and tests it through its
 * services, its repositories and the HID log. The fixture points the environment variables, the
 * USB watcher and both profile repositories at a fresh directory, writes a profiles file and calls
 * Program.Start. xUnit builds the fixture once for the class and disposes it after the last test,
 * which calls Program.Stop. Every test therefore shares one running controller and one profiles
 * file, so tests that change the fan mode, settings or profiles put them back, mostly in finally
 * blocks. Board effects are checked by searching the part of the HID log written after a marked
 * length.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GarriVel.CommandCenter.Tools;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.PID0x513;
using Hid = GarriVel.MasterIOBoard.Communication.Core.Hid;
using GarriVel.Stubs.UsbWatcher;
using GarriVel.ThermalControls.Controller;
using GarriVel.ThermalControls.Controller.Classes;
using GarriVel.ThermalControls.Domain;
using GarriVel.ThermalControls.Domain.Classes;
using GarriVel.ThermalControls.Domain.Profiles;
using GarriVel.ThermalControls.Domain.Profiles.Classes;
using GarriVel.ThermalControls.Tools;
using GarriVel.ThermalControls.Tools.Classes;
using Microsoft.Win32;
using Xunit;

namespace GarriVel.Tests.ThermalControls
{
    /// <summary>
    /// The controller started once on the board stand-in, with a profiles file holding a manual
    /// Default profile and a "Silent" one (active) made for another board configuration.
    /// </summary>
    public class ThermalControllerFixture : IDisposable
    {
        /// <summary>
        /// Public so that the tests reach the same directory the controller was started on.
        /// </summary>
        public readonly string StubDir = TestPaths.NewStubDir();
        /// <summary>
        /// ProfilesFolder has its backslashes turned into the platform separator and must end in a
        /// separator, because the file name is appended directly.
        /// </summary>
        public string ProfilesFile { get { return new ProfileReaderClass { CommonApplicationData = StubDir }.ProfilesFolder.Replace('\\', Path.DirectorySeparatorChar) + "profiles.xml"; } }
        public string HidLog { get { return Path.Combine(StubDir, "hid.log"); } }

        public ThermalControllerFixture()
        {
            Environment.SetEnvironmentVariable("GARRIVEL_STUB_DIR", StubDir);
            Environment.SetEnvironmentVariable("HID_LOG", HidLog);
            // These flags are static, so a connection left by another class in the same process
            // would otherwise count as already open.
            Hid.isConnected = Hid.isOpen = false;   // a fresh process: no board connection yet
            GarriVel.ThermalControls.DeviceDiscovery.ObjectFactory.Watcher = new UsbBoardWatcher(DeviceSettings.ProductId);
            // Both the controller's and the app's repositories get a reader on this directory
            // before Start, so both load and save the same profiles file.
            foreach (var repository in new[] { ProfileRepositoryFactory.ProfileRepositoryforController, ProfileRepositoryFactory.ProfileRepositoryforAPP })
                ((ProfileRepositoryClass)repository).ProfileReader = new ProfileReaderClass { CommonApplicationData = StubDir };
            Directory.CreateDirectory(Path.GetDirectoryName(ProfilesFile));
            // Written before Program.Start, so the controller starts on these profiles.
            File.WriteAllText(ProfilesFile, Profiles);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");   // full UI: the tray has its menu
            Program.Start();
        }

        public void Dispose()
        {
            // HID0513_LOAD is cleared here as well, in case a test stopped before clearing it
            // itself.
            Program.Stop();
            Environment.SetEnvironmentVariable("HID_LOG", null);
            Environment.SetEnvironmentVariable("HID0513_LOAD", null);
        }

        /// <summary>
        /// Default holds all three cooling flags in manual mode, with a CPU fan on the curve 40/20,
        /// 60/50, 80/100 and a GPU fan fixed at 60 per cent. Silent, the active profile, has
        /// CPU_COOLING alone, and the start-up test expects it to be dropped.
        /// </summary>
        private const string Profiles = @"<ProfileData xmlns=""http://tempuri.org/ProfileData.xsd"">
  <Profile><Id>11111111-1111-1111-1111-111111111111</Id><Name>Default</Name><Configuration>CPU_COOLING GPU_COOLING ACTIVE_VENTING</Configuration><Model>AW2525h</Model><FanControlMode>MANUAL</FanControlMode></Profile>
  <Profile><Id>22222222-2222-2222-2222-222222222222</Id><Name>Silent</Name><Configuration>CPU_COOLING</Configuration><Model>AW2525h</Model><FanControlMode>BIOSControlled</FanControlMode></Profile>
  <ProfileSetting><ActiveProfileId>22222222-2222-2222-2222-222222222222</ActiveProfileId></ProfileSetting>
  <SensorSetting><ProfileId>11111111-1111-1111-1111-111111111111</ProfileId><SensorId>CPU</SensorId></SensorSetting>
  <FanSpeedSetting><Id>33333333-3333-3333-3333-333333333333</Id><FanSpeedMode>FAN_CURVE</FanSpeedMode><DefaultFixedRPMPerc>50</DefaultFixedRPMPerc><InitialTemp>40</InitialTemp><InitialRPMPerc>20</InitialRPMPerc><MiddleTemp>60</MiddleTemp><MiddleRPMPerc>50</MiddleRPMPerc><FinalTemp>80</FinalTemp><FinalRPMPerc>100</FinalRPMPerc></FanSpeedSetting>
  <FanSpeedSetting><Id>44444444-4444-4444-4444-444444444444</Id><FanSpeedMode>FIXED_RPM</FanSpeedMode><DefaultFixedRPMPerc>60</DefaultFixedRPMPerc><InitialTemp>40</InitialTemp><InitialRPMPerc>20</InitialRPMPerc><MiddleTemp>60</MiddleTemp><MiddleRPMPerc>50</MiddleRPMPerc><FinalTemp>80</FinalTemp><FinalRPMPerc>100</FinalRPMPerc></FanSpeedSetting>
  <FanSetting><ProfilelId>11111111-1111-1111-1111-111111111111</ProfilelId><FanID>CPU</FanID><FanAttribute>SpeedSetting, Writable, ActiveVentingTriggerPoint</FanAttribute><MinimumRPM>1000</MinimumRPM><MaximumRPM>5000</MaximumRPM><AttachedToSensorId>CPU</AttachedToSensorId><FanSpeedSettingId>33333333-3333-3333-3333-333333333333</FanSpeedSettingId></FanSetting>
  <FanSetting><ProfilelId>11111111-1111-1111-1111-111111111111</ProfilelId><FanID>GPU</FanID><FanAttribute>SpeedSetting, Writable</FanAttribute><MinimumRPM>1000</MinimumRPM><MaximumRPM>5000</MaximumRPM><FanSpeedSettingId>44444444-4444-4444-4444-444444444444</FanSpeedSettingId></FanSetting>
  <VentingSetting><Id>55555555-5555-5555-5555-555555555555</Id><ProfileId>11111111-1111-1111-1111-111111111111</ProfileId><Type>0</Type><On>true</On><Setting>2</Setting></VentingSetting>
  <VentingSetting><Id>66666666-6666-6666-6666-666666666666</Id><ProfileId>11111111-1111-1111-1111-111111111111</ProfileId><Type>1</Type><On>true</On><Setting>CPU,50</Setting></VentingSetting>
  <VentingSetting><Id>77777777-7777-7777-7777-777777777777</Id><ProfileId>11111111-1111-1111-1111-111111111111</ProfileId><Type>2</Type><On>true</On></VentingSetting>
</ProfileData>";
    }

    /// <summary>
    /// Shares the "native state" collection with the other board tests, so none of them run at the
    /// same time over the static HID state and the environment.
    /// </summary>
    [Collection("native state")]
    public class ThermalControllerTests : IClassFixture<ThermalControllerFixture>
    {
        private readonly ThermalControllerFixture fixture;
        /// <summary>
        /// Built per test, since xUnit creates a new instance of the class for each one.
        /// </summary>
        private readonly CommunicationService communication = ObjectFactory.NewCommunicationService();

        public ThermalControllerTests(ThermalControllerFixture fixture)
        {
            this.fixture = fixture;
        }

        private static bool waitFor(Func<bool> condition)
        {
            // Up to 100 checks 100 ms apart, about 10 seconds, twice the wait of the board tests.
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                if (condition())
                    return true;
            return false;
        }

        /// <summary>The fan's speed as the controller's monitor last polled it.</summary>
        private static int fanPercentage(FanID fan)
        {
            // Reads the monitor's last polled value, so a change shows only after a later poll;
            // hence the waits around this call.
            return ((FanElement)ObjectFactory.NewThermalMonitorHolder().GetFanRPM(fan)).GetPercentage();
        }

        [Fact]
        public void StartDropsProfilesNotFitForTheBoardSavesAndAppliesTheActiveOne()
        {
            // Only Default must remain in the controller's repository; with no active profile, the
            // comparison is with null and fails.
            Assert.Equal(new[] { "Default" }, Program.ProfileManager.ActiveProfile == null ? null : ProfileRepositoryFactory.ProfileRepositoryforController.Profiles.Select(p => p.Name).ToArray());
            Assert.Equal("Default", Program.ProfileManager.ActiveProfile.Name);
            string saved = File.ReadAllText(fixture.ProfilesFile);
            Assert.DoesNotContain("Silent", saved);
            // The saved file names Default's ID as active in place of Silent's.
            Assert.Contains("<ActiveProfileId>11111111-1111-1111-1111-111111111111</ActiveProfileId>", saved);

            // Default's GPU fan is FIXED_RPM with 60 as its default percentage, so a reading of 60
            // shows the active profile was applied.
            Assert.True(waitFor(() => fanPercentage(FanID.GPU) == 60));
            string log = File.ReadAllText(fixture.HidLog);
            // The log lines are only checked for presence, not for order.
            Assert.Contains("0513 02 17 ff 01", log);
            foreach (string ventsData in new[] { "0513 02 08 20", "0513 02 08 21", "0513 02 08 22" })
                Assert.Contains(ventsData, log);
        }

        [Fact]
        public void CurveFanFollowsTheTemperatureEveryPollingInterval()
        {
            // The CPU fan is expected to reach 100, the curve's final percentage, under load 100,
            // and to fall below 60 under load 0, each within waitFor.
            Environment.SetEnvironmentVariable("HID0513_LOAD", "100");
            Assert.True(waitFor(() => fanPercentage(FanID.CPU) == 100));
            Environment.SetEnvironmentVariable("HID0513_LOAD", "0");
            Assert.True(waitFor(() => fanPercentage(FanID.CPU) < 60));
            // Cleared at the end but not in finally; the fixture's Dispose clears it as well.
            Environment.SetEnvironmentVariable("HID0513_LOAD", null);
        }

        [Fact]
        public void LeavingManualForBoardControlStopsDrivingTheCurveFan()
        {
            ProfileProcessor processor = ObjectFactory.NewProfileProcessor();
            try
            {
                // A profile holding only BIOSControlled is applied in place of the active one.
                processor.ExecuteThermals(new ProfileClass { FanControlMode = FanMode.BIOSControlled });
                // The first 1.5 seconds let any write already under way land before the log length
                // is marked; only the 2.5 seconds after the mark must hold no write starting "0513
                // 02 15 ".
                Thread.Sleep(1500);
                int logged = File.ReadAllText(fixture.HidLog).Length;
                Thread.Sleep(2500);
                Assert.DoesNotContain("0513 02 15 ", File.ReadAllText(fixture.HidLog).Substring(logged));
            }
            finally
            {
                // Re-applies the active profile, so later tests find the curve fan driven again.
                processor.ExecuteThermals(Program.ProfileManager.ActiveProfile);
            }
        }

        [Fact]
        public void ThermalServiceListsTemperaturesInTheUnitOfTheSettings()
        {
            ThermalService service = ObjectFactory.NewThermalService();
            var writer = new SettingsRegistryDataWriter();
            try
            {
                // PollingInterval is 1 in both writes; only the unit changes, and finally switches
                // it back.
                writer.Write(new SettingsRegistryData { PollingInterval = 1, TemperatureInCelsius = false });
                service.RefreshThermalStatusInformation();
                // Refresh builds the list in Fahrenheit, and each Update inside the wait fills in
                // values until the CPU reading parses above 20.
                Assert.Equal(MeasurementUnit.F, service.ThermalStatusInformation.Single(t => t.Id == "CPU").ThermalValue.MeasurementUnit);
                Assert.True(waitFor(() =>
                {
                    service.UpdateThermalStatusInformation();
                    return double.Parse(service.ThermalStatusInformation.Single(t => t.Id == "CPU").ThermalValue.Value) > 20;
                }));

                service.RefreshThermalControlInformation();
                Assert.True(waitFor(() =>
                {
                    service.UpdateThermalControlInformation();
                    // Default's GPU fan is expected at its fixed 60 per cent here too.
                    return service.ThermalControlInformation.Single(t => t.Id == "GPU").Percentage == 60;
                }));
            }
            finally
            {
                writer.Write(new SettingsRegistryData { PollingInterval = 1, TemperatureInCelsius = true });
            }
        }

        [Fact]
        public void ProfilesAreCreatedValidatedActivatedSavedAndDeleted()
        {
            ProfileRepository repository = ProfileRepositoryFactory.ProfileRepositoryforAPP;
            repository.NewProfile("Quiet");
            // Names are compared without case, so "quiet" clashes with the new "Quiet"; an empty
            // name is refused as well.
            Assert.False(repository.ValidateNewProfileName("quiet"));
            Assert.False(repository.ValidateNewProfileName(""));
            Assert.True(repository.ValidateNewProfileName("Loud"));
            // The new profile takes the board's model AW2525h and starts under BIOSControlled.
            Assert.Equal("AW2525h", repository.CurrentProfile.Model);
            Assert.Equal(FanMode.BIOSControlled, repository.CurrentProfile.FanControlMode);

            repository.MakeCurrentasActive();
            repository.SaveProfile();
            Assert.Contains("<Name>Quiet</Name>", File.ReadAllText(fixture.ProfilesFile));
            // RefreshProfiles reloads from the saved file, so the active name shows that the save
            // kept the active ID.
            repository.RefreshProfiles();
            Assert.Equal("Quiet", repository.ActiveProfile.Name);

            // The active profile is made current, so DeleteCurrentProfile removes Quiet itself.
            repository.CurrentProfile = repository.ActiveProfile;
            repository.DeleteCurrentProfile();
            // Default is made active again and saved, leaving the shared file as the other tests
            // expect it.
            repository.MakeDefaultasActive();
            repository.SaveProfile();
            Assert.DoesNotContain("Quiet", File.ReadAllText(fixture.ProfilesFile));
        }

        [Fact]
        public void DeletingTheActiveProfileMakesTheDefaultActive()
        {
            ProfileRepository repository = ProfileRepositoryFactory.ProfileRepositoryforAPP;
            repository.NewProfile("Gone");
            repository.MakeCurrentasActive();
            // Deleting the profile while it is active is expected to leave Default active after
            // the save and reload.
            repository.DeleteCurrentProfile();
            repository.SaveProfile();
            repository.RefreshProfiles();
            Assert.Equal("Default", repository.ActiveProfile.Name);
        }

        [Fact]
        public void AStatusEntryCanDropItsValue()
        {
            var entry = new ThermalStatusInformationClass { ThermalValue = new ThermalValueClass { Value = "40" } };
            // The setter takes null.
            entry.ThermalValue = null;
            Assert.Null(entry.ThermalValue);
        }

        [Fact]
        public void CommandsInTheContainerChangeTheProfileAndTheBoard()
        {
            // Reloads the current profile, so the services start from its own venting and fan
            // values.
            ProfileServiceFactory.ProfileService.RefreshCurrentProfile();
            ActiveVentingService venting = ObjectFactory.NewActiveVentingService();
            ThermalService thermal = ObjectFactory.NewThermalService();
            CommandContainer container = new CommandContainerClass();

            // A command that sets the values already in place is not kept, so the container stays
            // empty.
            container.Add(venting.NewActiveVentingFixedPositionCommand(venting.ActiveVentingHasFixedPosition, venting.ActiveVentingPosition));
            Assert.True(container.IsEmpty);
            container.Add(venting.NewActiveVentingFixedPositionCommand(false, 2));
            container.Add(venting.NewActiveVentingFixedPositionCommand(true, 1));
            container.Add(thermal.NewFanControlModeCommand(FanMode.FIXED_SPEED));
            // Three commands are added but two are kept: the second venting command takes the
            // place of the first, since the position read after execution is 1.
            Assert.Equal(2, container.Count);

            // The log length is marked, so only the writes made by these commands are searched.
            int logged = File.ReadAllText(fixture.HidLog).Length;
            foreach (EquatableCommand command in container.Commands)
                command.Execute();
            Assert.Equal(1, venting.ActiveVentingPosition);
            Assert.Equal(FanMode.FIXED_SPEED, thermal.FanControlMode);
            Assert.Contains("0513 02 1b 02 01", File.ReadAllText(fixture.HidLog).Substring(logged));
            // Switches back to MANUAL, Default's mode, for the tests after this one.
            thermal.NewFanControlModeCommand(FanMode.MANUAL).Execute();
        }

        /// <summary>
        /// Keywords must match in any order and case; a missing flag, a doubled space or
        /// ECR_UNKNOWN each fail.
        /// </summary>
        [Theory]
        [InlineData("CPU_COOLING GPU_COOLING ACTIVE_VENTING", "7", true)]
        [InlineData("active_venting cpu_cooling gpu_cooling", "7", true)]
        [InlineData("CPU_COOLING GPU_COOLING", "7", false)]
        [InlineData("CPU_COOLING  GPU_COOLING ACTIVE_VENTING", "7", false)]
        [InlineData("ECR_UNKNOWN", "0", false)]
        public void ProfilesVerifyOnlyAgainstTheBoardsKnownConfiguration(string configuration, string board, bool verified)
        {
            // HID0513_CONFIG sets the configuration the board reports; finally clears it.
            Environment.SetEnvironmentVariable("HID0513_CONFIG", board);
            try
            {
                Assert.Equal(verified, ObjectFactory.NewProfileProcessor().Verified(new ProfileClass { Configuration = configuration }));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HID0513_CONFIG", null);
            }
        }

        [Theory]
        [InlineData(30, 20)]
        [InlineData(50, 35)]
        [InlineData(70, 75)]
        [InlineData(95, 100)]
        public void FanCurveIsFlatOutsideItsPointsAndStraightBetweenThem(double temperature, double percentage)
        {
            // The curve is flat outside (40,20) and (80,100) and straight between points: 50 gives
            // 20 + (50 − 40) / (60 − 40) × (50 − 20) = 35, 70 gives 50 + 10 / 20 × 50 = 75, 30
            // stays at 20 and 95 stays at 100.
            Assert.Equal(percentage, FanCurveEvaluator.EvaluateFromTemperatureInCelsio(new System.Windows.Point(40, 20), new System.Windows.Point(60, 50), new System.Windows.Point(80, 100), temperature));
        }

        [Fact]
        public void AutomaticDoorAndVentingGoThroughTheDevice()
        {
            Assert.True(communication.IsChassisSupportingVenting);
            Assert.True(communication.SupportAutomaticDoor);
            Assert.True(communication.OpenDoor());
            // The door opens once; the call right after is expected to return false.
            Assert.False(communication.OpenDoor());
        }

        [Fact]
        public void TrayIconHasTheMenuAndDoubleClickOpensCommandCenter()
        {
            // The NotifyIcon sits in a private field named icon and is read by reflection from the
            // tray icon instance.
            var notifyIcon = (NotifyIcon)typeof(GarriVel.CommandCenter.Tools.Classes.TrayIcon)
                .GetField("icon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ThermalControlsTrayIcon.Icon);
            Assert.Equal(new[] { "SETTINGS", "EXIT" }, notifyIcon.ContextMenu.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray());
            // The test reads only StartInfo.FileName and never starts the process.
            Assert.Equal(PathProvider.CommandCenterPath + @"\CommandCenter.exe", FluxControllerObjectFactory.NewCommandCenterProcess().StartInfo.FileName);
        }

        [Fact]
        public void SleepSuspendsMonitoringAndResumeRestoresIt()
        {
            // The handler is called directly with a built event, with no real power change.
            // Suspend must make sensor reads invalid at once, while resume is given waitFor's
            // time.
            Program.PowerModeChanged(null, new PowerModeChangedEventArgs(PowerModes.Suspend));
            Assert.False(communication.GetSensorTemperature(SensorID.CPU).IsValid);
            Program.PowerModeChanged(null, new PowerModeChangedEventArgs(PowerModes.Resume));
            Assert.True(waitFor(() => communication.GetSensorTemperature(SensorID.CPU).IsValid));
        }
    }
}
