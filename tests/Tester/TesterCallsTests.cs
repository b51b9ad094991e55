/*
 * Exercises the tester's communication service against chassis board 0x514, which the constructor
 * selects through the environment before building the service. The tests read and restore firmware
 * through the bootloader, both on a running service and from a fresh start in a separate
 * application domain. They also write the model and send the colour test's light commands,
 * checking the results through what the service reads back and the files kept in the test's
 * directory.
 */
using System;
using System.IO;
using System.Linq;
using GarriVel.GalraLix.Tools;
using GarriVel.GalraLix.Tools.Classes;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.Tests.Lighting;
using Xunit;

namespace GarriVel.Tests.Tester
{
    /// <summary>
    /// The calls the tester's window (009) makes, through its communication service, on the
    /// board stand-in with the chassis board 0x514 plugged in.
    /// </summary>
    [Collection("native state")]
    public class TesterCallsTests : IDisposable
    {
        /// <summary>
        /// A fresh directory per instance, and each instance builds its own service over it.
        /// </summary>
        private readonly string stubDir = TestPaths.NewStubDir();
        private readonly CommunicationServiceFirmwareExtended communicationService;

        public TesterCallsTests()
        {
            Environment.SetEnvironmentVariable("GARRIVEL_STUB_DIR", stubDir);
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "514");
            // HandIn runs before a service is built, both here and in testerStarts, so each domain
            // calls it before its own factory call.
            LightingWatchers.HandIn();
            communicationService = ObjectFactory.NewCommunicationServiceFirmwareExtended();
        }

        public void Dispose()
        {
            // Only the boards variable is cleared; the next test replaces GARRIVEL_STUB_DIR.
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", null);
        }

        [Fact]
        public void BoardLeftInItsBootloaderIsReportedSoAndTheUpgradeBringsItBack()
        {
            string version;
            Assert.True(communicationService.ReadFirmwareVersion(out version));
            Assert.Equal("100.00", version);
            Assert.Equal(ChassisStatus.Ready, communicationService.ChassisStatus);

            // The board restarts into its boot loader and is found again there.
            communicationService.Reset(ResetModifiers.RESET_TO_BOOTLOADER);
            // ForceConnection looks for the board again straight away, so the status read next
            // reflects it in its bootloader.
            communicationService.ChassisDevice.ForceConnection();
            // The version read fails while the board is in its bootloader, yet the status still
            // names that mode.
            Assert.False(communicationService.ReadFirmwareVersion(out version));
            Assert.Equal(ChassisStatus.BootloaderMode, communicationService.ChassisStatus);

            // The newest file by its number is the one flashed; the version read gives the board's.
            string folder = TestPaths.NewStubDir();
            File.WriteAllText(Path.Combine(folder, "FWM_0514_10001.HEX"), LightingBoardsTests.IntelHex(0x1200, LightingBoardsTests.Rom("00010001", 100)));
            File.WriteAllText(Path.Combine(folder, "FWM_0514_9999.HEX"), LightingBoardsTests.IntelHex(0x1200, LightingBoardsTests.Rom("00009999", 100)));
            communicationService.ChassisDevice.FirmwareFilesPath = folder;
            // 10001 beats 9999 only when the numbers are compared as numbers; an ordinal string
            // comparison would pick FWM_0514_9999.HEX, because '9' sorts after '1'.
            Assert.Equal(Path.Combine(folder, "FWM_0514_10001.HEX"), communicationService.GetLatestFirmwareFile());
            Assert.True(communicationService.WriteFirmware(true), "write");
            Assert.True(communicationService.ReadFirmwareVersion(out version), "read after");
            // The ROM built from "00010001" is expected to read back as "100.01".
            Assert.Equal("100.01", version);
            Assert.Equal(ChassisStatus.Ready, communicationService.ChassisStatus);
        }

        [Fact]
        public void BoardFoundInItsBootloaderAtStartIsReportedSoAndFlashed()
        {
            communicationService.Reset(ResetModifiers.RESET_TO_BOOTLOADER);
            string folder = TestPaths.NewStubDir();
            File.WriteAllText(Path.Combine(folder, "FWM_0514_10001.HEX"), LightingBoardsTests.IntelHex(0x1200, LightingBoardsTests.Rom("00010001", 100)));

            // The tester starts anew: its calls run in a domain of their own, where nothing was
            // opened yet.
            AppDomain start = AppDomain.CreateDomain("tester", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // SetData and GetData carry the folder into the domain and the result string back
                // out.
                start.SetData("folder", folder);
                start.DoCallBack(testerStarts);
                // The three words are the status seen at start, the write result and the version
                // read afterwards.
                Assert.Equal("BootloaderMode True 100.01", start.GetData("result"));
            }
            finally
            {
                // Unloading in finally drops the domain even when the assert fails.
                AppDomain.Unload(start);
            }
        }

        private static void testerStarts()
        {
            LightingWatchers.HandIn();
            CommunicationServiceFirmwareExtended service = ObjectFactory.NewCommunicationServiceFirmwareExtended();
            // Status is taken before WriteFirmware, so it reports the board as found at start, not
            // after the flash.
            ChassisStatus status = service.ChassisStatus;
            service.ChassisDevice.FirmwareFilesPath = (string)AppDomain.CurrentDomain.GetData("folder");
            bool written = service.WriteFirmware(true);
            string version;
            service.ReadFirmwareVersion(out version);
            // The service is disposed inside its own domain before the result is stored and the
            // domain unloaded.
            service.Dispose();
            AppDomain.CurrentDomain.SetData("result", status + " " + written + " " + version);
        }

        [Fact]
        public void ModelIsWrittenToTheChassisBoard()
        {
            string model;
            Assert.True(communicationService.WriteModel("M11xR2"));
            // ReadModelFromBoard asks the board itself, while Model below is expected to differ
            // from what was written.
            Assert.True(communicationService.ChassisDevice.ReadModelFromBoard(out model));
            Assert.Equal("M11xR2", model);
            // What the tester writes to the registry when it holds no model.
            Assert.Equal("M11x", communicationService.ChassisDevice.Model);

            // Without a chassis board there is nothing to write to.
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "none");
            // The service is built after the variable is set to none, so it has no chassis board;
            // Dispose clears the variable afterwards.
            Assert.False(ObjectFactory.NewCommunicationServiceFirmwareExtended().WriteModel("M11x"));
        }

        [Fact]
        public void ColourTestChainLightsEveryLedInEachColour()
        {
            var colours = new[] { "FFFF0000", "FF00FF00", "FF0000FF", "FFFFFFFF" };
            var shownColour = new[] { "F00000", "0F0000", "00F000", "FFF000" };
            for (int i = 0; i < colours.Length; i++)
            {
                // As the window builds each step: a fade to the colour on LEDs 0..19, tempo 200.
                var commands = new PacketConverter().ConvertToByteArray(ActionEnum.FadeToFinal, 1, 0, 0xFFFFF, colours[i], "FF000000", true);
                // Each step is wrapped with ResetPowerState and tempo 200 before it is sent to
                // board 0514.
                VisualizationData data = communicationService.NewVisualizationData(ResetModifiers.ResetPowerState, 200, false, commands);

                Assert.True(communicationService.SetVisualization("0514", data));
                // The lights file is read after each SetVisualization, so each pass checks what
                // that pass sent.
                string shown = File.ReadAllText(Path.Combine(stubDir, "hid-0514.lights"));
                Assert.Contains("tempo 200", shown);
                // The newlines on both sides make this match a whole line of the file, not part of
                // a longer one.
                Assert.Contains("\n01010FFFFF" + shownColour[i] + "\n", shown);
            }
        }
    }
}
