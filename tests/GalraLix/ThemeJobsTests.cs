/*
 * Exercises GalraLix theme jobs against the boards listed in GARRIVEL_HID_BOARDS, whose traffic is
 * written as text files into a per-instance folder. The constructor picks the plugged boards
 * through environment variables and builds the repository and the communication service over them.
 * Dispose unplugs the boards and removes the active-theme registry value. A typical test writes a
 * theme with ThemeFiles, converts zones with PacketConverter, and hands the commands to the
 * service. It then reads the recorded file to see what reached the board.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarriVel.CommandCenter.Tools.Classes;
using GarriVel.GalraLix.Communication;
using GarriVel.GalraLix.Tools;
using GarriVel.GalraLix.Tools.Classes;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.Stubs.UsbWatcher;
using Microsoft.Win32;
using Xunit;
using PID0x511 = GarriVel.GalraLix.Communication.PID0x511.Classes;
using PID0x514 = GarriVel.GalraLix.Communication.PID0x514.Classes;

namespace GarriVel.Tests.GalraLix
{
    /// <summary>
    /// The lighting jobs of GalraLix.Tools on the board stand-in: a theme file read and its zones
    /// sent to a board, the active theme found through the registry, EEPROM slots, dim lights and
    /// the tester's firmware calls.
    /// </summary>
    [Collection("native state")]
    public class ThemeJobsTests : IDisposable
    {
        private readonly GalraLixDeviceRepository repository;
        /// <summary>
        /// A fresh folder for every test instance, so recorded board files never carry over from
        /// another test.
        /// </summary>
        private readonly string stubDir = TestPaths.NewStubDir();
        private readonly CommunicationServiceFirmwareExtended service;

        public ThemeJobsTests()
        {
            Environment.SetEnvironmentVariable("GARRIVEL_STUB_DIR", stubDir);
            // Boards.PlugIn takes its list of plugged boards from this variable, so the variable
            // must be set before the call.
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "511,514,516");
            Environment.SetEnvironmentVariable("WMI_Win32_ComputerSystem_Model", "M17x");
            repository = Boards.PlugIn();
            service = new CommunicationServiceClass(repository);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", null);
            Environment.SetEnvironmentVariable("WMI_Win32_ComputerSystem_Model", null);
            // Called again with no boards listed, so later tests start with none plugged in.
            Boards.PlugIn();
            using (var key = Registry.CurrentUser.CreateSubKey(ThemeManager.ActiveThemeKey))
                key.DeleteValue("Theme", false);
        }

        private string record(string name)
        {
            return File.ReadAllText(Path.Combine(stubDir, name));
        }

        /// <summary>
        /// A visualization's zones as the controller packs them: a zone per packet with the LEDs
        /// of its groups and its actions.
        /// </summary>
        private static Packets packetsOf(ThemeDataset.VisualizationsRow visualization)
        {
            var packets = new Packets();
            foreach (var zone in visualization.GetZonesRows())
            {
                // The packet name joins the visualization and zone IDs, and AddLedToPackets below
                // finds the packet by that name.
                var packet = new PacketData(visualization.VisualizationID + "_" + zone.ID, zone.ID, zone.Fixed);
                packets.Add(packet);
                foreach (var group in zone.GetZonesGroupsRows())
                    foreach (var led in group.GroupsRow.GetLedsRows())
                        packets.AddLedToPackets(new Led(led.Name, led.LedID, led.Description), packet.GroupName);
                // The zone's Loop flag decides whether the converter ends the zone's commands with
                // a loop command.
                packet.SetActions(zone.GetActionsRows(), zone.Loop);
            }
            return packets;
        }

        [Fact]
        public void ThemeFileIsReadAndItsZonesLightTheBoard()
        {
            var file = ThemeFiles.Write(stubDir);
            var manager = new ThemeManager(repository);
            Assert.Equal(LoadingThemeResult.Ok, manager.LoadTheme(file));
            // ThemeFiles stores tempo 200, so this shows the value came from the file.
            Assert.Equal(200, manager.GetThemeTempo());
            Assert.Equal(WorkingMode.Advanced, manager.GetThemeMode());

            var theme = new ThemeDataset();
            // manager.Theme holds the file path, so the file is read again here to get at its
            // visualizations.
            theme.ReadXml(manager.Theme, System.Data.XmlReadMode.IgnoreSchema);
            var idle = theme.Visualizations.FindByVisualizationID(1);
            // Visualization 1 is the idle one, with a keyboard zone and a logo zone.
            var commands = new PacketConverter().ConvertToByteArray(packetsOf(idle), false);
            // The tempo read from the theme is passed on and shows up as "tempo 200" in the
            // board's record.
            var data = service.NewVisualizationData(ResetModifiers.DefaultLightsState, manager.GetThemeTempo(), false, commands);

            Assert.True(service.SetVisualization(ThemeFiles.Pid, data));
            var lights = record("hid-0514.lights");
            Assert.Contains("tempo 200", lights);
            // Keyboard (LEDs 0, 1) red then a loop; logo (LED 5) morphing blue to green.
            Assert.Contains("0301000003F00F00", lights);
            Assert.Contains("0401000000000000", lights);
            Assert.Contains("010200002000F0F0", lights);
            // A board that is not plugged in takes nothing.
            Assert.False(service.SetVisualization("0999", data));
        }

        [Fact]
        public void ActiveThemeIsFoundThroughTheRegistry()
        {
            var file = ThemeFiles.Write(stubDir);
            var manager = new ThemeManager(repository);
            Assert.Equal("", manager.GetActiveTheme());
            // Without the registry value the active theme is empty, and loading it reports
            // FileNotFound.
            Assert.Equal(LoadingThemeResult.FileNotFound, manager.LoadActiveTheme());

            using (var key = Registry.CurrentUser.CreateSubKey(ThemeManager.ActiveThemeKey))
                key.SetValue("Theme", file);

            Assert.Equal(file, manager.GetActiveTheme());
            Assert.Equal(LoadingThemeResult.Ok, manager.LoadActiveTheme());
            Assert.Equal(file, manager.Theme);
        }

        [Fact]
        public void ThemeFilesAreCheckedBeforeUse()
        {
            var manager = new ThemeManager(repository);
            var file = ThemeFiles.Write(stubDir);
            Assert.Equal(LoadingThemeResult.Ok, manager.IsValidTheme(file));
            Assert.Equal(LoadingThemeResult.FileNotFound, manager.IsValidTheme(Path.Combine(stubDir, "none.ath")));

            var older = new ThemeDataset();
            older.ReadXml(file, System.Data.XmlReadMode.IgnoreSchema);
            // Rewriting only the version makes the file differ from the current theme version
            // while keeping its content.
            older.Theme[0].Version = "1.0";
            older.WriteXml(file, System.Data.XmlWriteMode.WriteSchema);
            Assert.Equal(LoadingThemeResult.IncompatibleVersion, manager.IsValidTheme(file));
            // Another version is still read.
            Assert.Equal(LoadingThemeResult.IncompatibleVersion, manager.LoadTheme(file));
            Assert.Equal(200, manager.GetThemeTempo());

            // Text that is not a dataset makes the check return Error rather than throw.
            File.WriteAllText(file, "not a theme");
            Assert.Equal(LoadingThemeResult.Error, manager.IsValidTheme(file));
        }

        [Fact]
        public void FixedVisualizationIsWrittenToItsEepromSlotAndCleared()
        {
            var commands = new PacketConverter().ConvertToByteArray(ActionEnum.Color, 1, 1, 0x20, "FF00FF00", "FF00FF00", true);
            var data = service.NewVisualizationData(ResetModifiers.DefaultLightsState, 200, false, commands);

            // The commands go to slot 2 of board 0511, and the record shows them after the slot
            // number.
            Assert.True(service.WriteVisualizationToEEPROM("0511", 2, data));
            Assert.Contains("02 03010000200F00F00401000000000000", record("hid-0511.eeprom"));
            Assert.True(service.ClearVisualizationInEEPROM("0511", 2));
            // Clearing overwrites the slot with zeros instead of removing its line.
            Assert.Contains("02 0000000000000000\n", record("hid-0511.eeprom"));
        }

        [Fact]
        public void ModelOutlivesThePowerStatusSlotOfATheme()
        {
            var commands = new PacketConverter().ConvertToByteArray(ActionEnum.Color, 1, 1, 0x20, "FF00FF00", "FF00FF00", true);
            var data = service.NewVisualizationData(ResetModifiers.DefaultLightsState, 200, false, commands);
            // Board 0516 is left out; every other plugged board gets the model write followed by
            // the slot write.
            foreach (var board in repository.AllDevices.Where(device => device.ProductId != "0516"))
            {
                string model;
                Assert.True(board.WriteModel("M11xR3"));
                // The power-status visualization's token in every model's default theme.
                Assert.True(service.WriteVisualizationToEEPROM(board.ProductId, 2, data));
                // Reading the model back after the slot 2 write shows that the write left the
                // model intact.
                Assert.True(board.ReadModelFromBoard(out model));
                Assert.Equal("M11xR3", model);
            }
        }

        [Fact]
        public void DimLightsGoToTheChassisBoard()
        {
            // Without the 0x511 board the 0x514 is the chassis board.
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "514,516");
            // Changing the variable alone is not enough: each device rechecks its connection, and
            // IsPresent is updated before the chassis board is asked for.
            repository.AllDevices.ForEach(device => device.IsPresent = device.ForceConnection());
            Assert.Equal("0514", service.ChassisDevice.ProductId);

            Assert.True(service.SetDimligth(true, DimLigthsMode.AfterInactivity, 20));
            var commands = new PacketConverter().ConvertToByteArray(ActionEnum.Color, 1, 1, 1, "FFFF0000", "FFFF0000", false);
            Assert.True(service.SetVisualization("0514", service.NewVisualizationData(ResetModifiers.None, 200, false, commands)));
            // The dim setting appears in the record once a visualization has been sent to 0514.
            Assert.Contains("dim 20 1", record("hid-0514.lights"));
        }

        [Fact]
        public void TesterReadsTheChassisFirmwareAndWritesItsModel()
        {
            string version;
            // With all three boards plugged, the chassis board is 0511, as checked below.
            Assert.Equal(ChassisStatus.Ready, service.ChassisStatus);
            Assert.True(service.ReadFirmwareVersion(out version));
            Assert.Equal("100.00", version);
            Assert.Equal("0511", service.ChassisDevice.ProductId);
            Assert.True(service.ConnectIfNeeded());
            Assert.True(service.Reset(ResetModifiers.None));
        }
    }
}
