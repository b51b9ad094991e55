/*
 * Tests the lighting board layer under the controller. The device repository finds the boards
 * listed in GARRIVEL_HID_BOARDS, and each board kind (0511, 0514, 0516) turns visualizations,
 * model, dim settings, EEPROM slots and firmware images into what its stub records in the stub
 * folder. One repository serves the whole class through a static field, so each test first
 * reconnects every board to its own new folder. Changing GARRIVEL_HID_BOARDS during a test unplugs
 * or plugs boards, and DevicesAddedRemoved reports each change. Rom and IntelHex build the
 * firmware files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GarriVel.GalraLix.Communication;
using GarriVel.CommandCenter.Tools.Classes;
using GarriVel.GalraLix.DeviceDiscovery;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;
using Xunit;
using PID0x511 = GarriVel.GalraLix.Communication.PID0x511.Classes;
using PID0x514 = GarriVel.GalraLix.Communication.PID0x514.Classes;
using PID0x516 = GarriVel.GalraLix.Communication.PID0x516.Classes;

namespace GarriVel.Tests.Lighting
{
    /// <summary>The lighting board jobs through the device repository and the board plug-ins.</summary>
    [Collection("native state")]
    public class LightingBoardsTests : IDisposable
    {
        /// <summary>
        /// The field is static because xUnit makes a new instance per test, while the repository
        /// and its watchers must be built only once.
        /// </summary>
        private static GalraLixDeviceRepository repository;
        private readonly string stubDir = TestPaths.NewStubDir();

        public LightingBoardsTests()
        {
            Environment.SetEnvironmentVariable("GARRIVEL_STUB_DIR", stubDir);
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "511,514,516");
            Environment.SetEnvironmentVariable("WMI_Win32_ComputerSystem_Model", "M17x");
            // Only the first instance creates the repository. It gives 0511 the WMI model reader
            // that follows WMI_Win32_ComputerSystem_Model, which makes the chassis model M17x.
            if (repository == null)
            {
                LightingWatchers.HandIn();
                repository = new GalraLixDeviceRepositoryClass();
                // The chassis board's model is the computer's, read from WMI.
                var chassis = (PID0x511.GalraLixCapableDeviceClass)device("0511");
                ((ModelProviderClass)chassis.ModelProvider).WMIModelReader = new GarriVel.Stubs.Wmi.ModelReader();
            }
            // A new stub folder powers the boards on afresh: every board is opened again.
            repository.AllDevices.ForEach(device => device.ForceConnection());
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", null);
            Environment.SetEnvironmentVariable("WMI_Win32_ComputerSystem_Model", null);
        }

        private static GalraLixCapableDevice device(string productId)
        {
            // Single throws if the board is missing or listed twice, so a wrong board set fails
            // the test right away.
            return repository.AllDevices.Single(d => d.ProductId == productId);
        }

        private string lights(string productId)
        {
            // Each board's record file is named by its lower-case product id; for example, 0514
            // gives hid-0514.lights.
            return File.ReadAllText(Path.Combine(stubDir, "hid-" + productId.ToLower() + ".lights"));
        }

        /// <summary>A set-colour command in the 9-byte layout: zone mask, then the colour bytes.</summary>
        private static byte[] setColour(byte zones, byte first, byte second)
        {
            // Traced: setColour(0x07, 0xF0, 0x0F) is 00 03 00 00 00 07 F0 0F 00, recorded without
            // its leading 0 as 0300000007F00F00.
            return new byte[] { 0, 0x03, 0x00, 0x00, 0x00, zones, first, second, 0x00 };
        }

        private static VisualizationData visualization(params byte[][] commands)
        {
            // Tempo 500 and OverridePowerStatus appear in the 0511 and 0514 records as tempo 500
            // and override 1.
            return new VisualizationData { Tempo = 500, OverridePowerStatus = true, Commands = commands.ToList() };
        }

        [Fact]
        public void RepositoryFindsThePluggedBoardsAndFollowsUnplugAndReplug()
        {
            var addedRemoved = new AutoResetEvent(false);
            DeviceChangedEventHandle handler = () => addedRemoved.Set();
            repository.DevicesAddedRemoved += handler;
            try
            {
                // All three boards are present and installed, and 0511 is both the chassis and the
                // main device, carrying the WMI model.
                Assert.True(repository.AllDevices.All(d => d.IsPresent && d.IsInstalled));
                Assert.Equal("0511", repository.ChassisDevice.ProductId);
                Assert.Equal("M17x", repository.ChassisDevice.Model);
                Assert.Equal("0511", repository.MainDevice.ProductId);

                // Dropping 0511 from the list unplugs it: the event must fire within five seconds,
                // and the chassis role moves to 0514.
                Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "514,516");
                Assert.True(addedRemoved.WaitOne(5000));
                Assert.False(device("0511").IsPresent);
                Assert.Equal("0514", repository.ChassisDevice.ProductId);

                Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "511,514,516");
                Assert.True(addedRemoved.WaitOne(5000));
                Assert.True(device("0511").IsPresent);
            }
            finally
            {
                repository.DevicesAddedRemoved -= handler;
            }
        }

        [Fact]
        public void VisualizationReachesEachBoardKind()
        {
            // A 12-byte command with six colour bytes, unlike the 9-byte commands that setColour
            // makes.
            byte[] explicitColour = { 0, 0x03, 0, 0, 0, 0x07, 0xA1, 0xB2, 0xC3, 0xD4, 0xE5, 0xF6 };
            VisualizationData data = visualization(setColour(0x07, 0xF0, 0x0F), new byte[] { 0, 0x01, 0, 0, 0, 0x07, 0x0F, 0xF0, 0 });
            VisualizationData explicitData = visualization(explicitColour);

            Assert.True(device("0511").SetVisualization(data));
            Assert.True(device("0514").SetVisualization(data));
            Assert.True(device("0516").SetVisualization(data));
            // 0516's record is read before the 12-byte command is sent, so its check sees only the
            // first visualization.
            string shown516 = lights("0516");

            // 0x511 and 0x514 take timing, every command and start.
            foreach (string pid in new[] { "0511", "0514" })
            {
                string shown = lights(pid);
                Assert.Contains("tempo 500", shown);
                Assert.Contains("override 1", shown);
                // Both commands reach the record in order. The second, 01 00 00 00 07 0F F0, is
                // not a set-colour command, which is why 0516 leaves it out.
                Assert.Contains("0300000007F00F00\n0100000007" + "0FF000", shown);
            }
            // A 12-byte command goes out in the 9-byte layout, the colours folded to nibble pairs.
            Assert.True(device("0514").SetVisualization(explicitData));
            // Folding keeps each colour byte's high nibble and packs them in pairs: A1 B2 C3 D4 E5
            // F6 gives AB CD EF.
            Assert.Contains("\n0300000007ABCDEF\n", lights("0514"));

            // 0x516 keeps only the set-colour commands, padded to a pair, folded into one report:
            // red 0xF, green 0x0, blue 0x0 for both colours.
            Assert.Contains("colours 020F000064" + "0F000064", shown516);
        }

        [Fact]
        public void ModelIsWrittenAndReadBackAndTheFirmwareVersionRead()
        {
            GalraLixCapableDevice board = device("0514");
            string model;
            int version;

            // Spaces around the model are dropped when it is written, so it reads back as M11xR3;
            // the board reports firmware version 10000.
            Assert.True(board.WriteModel("  M11xR3 "));
            Assert.True(board.ReadModelFromBoard(out model));
            Assert.Equal("M11xR3", model);
            Assert.True(board.GetFirmwareVersion(out version));
            Assert.Equal(10000, version);
        }

        [Fact]
        public void VisualizationIsStoredInEepromAndCleared()
        {
            GalraLixCapableDevice board = device("0511");
            DataID slot = (DataID)0x40;
            string eeprom = Path.Combine(stubDir, "hid-0511.eeprom");

            Assert.True(board.WriteVisualization(slot, visualization(setColour(0x01, 0x12, 0x30), setColour(0x02, 0x45, 0x60))));
            // The EEPROM line holds slot 40 and then both commands joined, each without its
            // leading 0. Clearing writes an all-zero command into the slot.
            Assert.Contains("40 0300000001123000" + "0300000002456000", File.ReadAllText(eeprom));
            Assert.True(board.ClearVisualization(slot));
            Assert.Contains("40 0000000000000000\n", File.ReadAllText(eeprom));

            // 0x516 stores a pair of colours as a feature report on its storage interface, then goes
            // back to its LED interface.
            GalraLixCapableDevice peripheral = device("0516");
            Assert.True(peripheral.WriteVisualization(slot, visualization(setColour(0x01, 0x12, 0x30), setColour(0x02, 0x45, 0x60))));
            // Each command's two colour bytes split into three nibbles: 0x12, 0x30 gives 01 02 03
            // and 0x45, 0x60 gives 04 05 06, each colour followed by 64.
            Assert.Contains("stored 0301020364" + "04050664", lights("0516"));
            Assert.True(peripheral.SetVisualization(visualization(setColour(0x01, 0xA0, 0x00))));
            // After storing, a live SetVisualization still reaches the LED interface: 0xA0, 0x00
            // gives 0A 00 00.
            Assert.Contains("colours 020A000064", lights("0516"));
        }

        [Fact]
        public void DimLightsSettingReachesTheBoard()
        {
            GalraLixCapableDevice board = device("0514");

            // The dim setting appears only with the next visualization, so each SetDimligths is
            // followed by SetVisualization before the record is read.
            Assert.True(board.SetDimligths(true, DimLigthsMode.AfterInactivity, 40));
            Assert.True(board.SetVisualization(visualization(setColour(0x01, 0x12, 0x30))));
            Assert.Contains("dim 40 1", lights("0514"));

            // With dimming on battery turned off the board gets full brightness.
            Assert.True(board.SetDimligths(false, DimLigthsMode.AlwaysOn, 40));
            Assert.True(board.SetVisualization(visualization(setColour(0x01, 0x12, 0x30))));
            // With dimming off the record shows dim 100 0, even though 40 was passed again.
            Assert.Contains("dim 100 0", lights("0514"));
        }

        [Fact]
        public void ResetAnswersReadyAndTheBoardReconnectsAfterReplug()
        {
            GalraLixCapableDevice board = device("0514");

            Assert.True(board.Reset(ResetModifiers.None));
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "511,516");
            // While 0514 is missing from the list ForceConnection fails. Once it is listed again
            // the board reconnects and reports Ready.
            Assert.False(board.ForceConnection());
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "511,514,516");
            Assert.True(board.ForceConnection());
            Assert.Equal(DeviceStatus.Ready, board.Status);
        }

        [Fact]
        public void LatestFirmwareFileIsTheHighestNumberOfTheBoardsOwnFiles()
        {
            string folder = TestPaths.NewStubDir();
            Directory.CreateDirectory(Path.Combine(folder, "old"));
            // A mix of names: a file in a subfolder, a non-numeric version, another board's file,
            // and ROM and HEX files for the boards.
            foreach (string name in new[] { "FWM_0514_9.HEX", "old/FWD_0514_12.HEX", "FWM_0514_x.HEX", "FWM_0513_99.HEX",
                "FWM_0514_40.ROM", "FWM_0516_3.ROM", "FWM_0516_10.ROM", "FWM_0516_0.ROM" })
                File.WriteAllText(Path.Combine(folder, name), "");

            GalraLixCapableDevice quicksilver = device("0514"), peripheral = device("0516");
            quicksilver.FirmwareFilesPath = folder;
            peripheral.FirmwareFilesPath = folder;
            // 0514 picks FWD_0514_12.HEX in the subfolder over FWM_0514_40.ROM. So for 0514 only
            // .HEX files count, subfolders are searched and the prefix is not only FWM. For 0516,
            // 10 beats 3 and 0 among .ROM files, so versions compare as numbers, not text.
            Assert.Equal(Path.Combine(folder, "old", "FWD_0514_12.HEX"), quicksilver.LatestFirmwareFile());
            Assert.Equal(Path.Combine(folder, "FWM_0516_10.ROM"), peripheral.LatestFirmwareFile());

            // No file of the board: nothing is flashed.
            quicksilver.FirmwareFilesPath = TestPaths.NewStubDir();
            // With no matching file the result is the empty string, and WriteFirmware returns
            // false.
            Assert.Equal("", quicksilver.LatestFirmwareFile());
            Assert.False(quicksilver.WriteFirmware(true));
        }

        [Fact]
        public void FirmwareOf0x511IsWrittenAsRawRomThroughTheCommandProtocol()
        {
            GalraLixCapableDevice board = device("0511");
            string folder = TestPaths.NewStubDir();
            // Of versions 9 and 12, the file numbered 12 is flashed, and its digits 00120000 read
            // back as version 120000.
            File.WriteAllBytes(Path.Combine(folder, "FWM_0511_9.ROM"), Rom("00090000", 40));
            File.WriteAllBytes(Path.Combine(folder, "FWM_0511_12.ROM"), Rom("00120000", 300));
            string model;
            int version;

            // The model is set first so that its survival across the flash can be checked.
            Assert.True(board.WriteModel("M17x"));
            board.FirmwareFilesPath = folder;
            Assert.True(board.WriteFirmware(true));

            Assert.True(board.GetFirmwareVersion(out version));
            Assert.Equal(120000, version);
            // The model read before flashing is written back afterwards.
            Assert.True(board.ReadModelFromBoard(out model));
            Assert.Equal("M17x", model);
        }

        [Fact]
        public void FailedFirmwareWritesOf0x511KeepItsWatcherAndLaterWritesRunning()
        {
            GalraLixCapableDevice board = device("0511");
            string folder = TestPaths.NewStubDir();
            string rom = Path.Combine(folder, "FWM_0511_12.ROM");
            board.FirmwareFilesPath = folder;
            var addedRemoved = new AutoResetEvent(false);
            DeviceChangedEventHandle handler = () => addedRemoved.Set();
            repository.DevicesAddedRemoved += handler;
            try
            {
                // A ROM still held open elsewhere cannot be read.
                File.WriteAllBytes(rom, Rom("00120000", 300));
                // FileShare.None keeps the ROM locked, and the IOException from reading it comes
                // out of WriteFirmware rather than as a false return.
                using (new FileStream(rom, FileMode.Open, FileAccess.Read, FileShare.None))
                    Assert.ThrowsAny<IOException>(() => board.WriteFirmware(true));
                // An image larger than the board's 32 KiB fails its verify.
                File.WriteAllBytes(rom, Rom("00120000", 0x8000));
                Assert.False(board.WriteFirmware(true));

                // Unplugging and replugging 0511 must still raise the event after the failures,
                // which shows its watcher kept running; a good image is then written.
                Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "514,516");
                Assert.True(addedRemoved.WaitOne(5000));
                Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "511,514,516");
                Assert.True(addedRemoved.WaitOne(5000));

                File.WriteAllBytes(rom, Rom("00120000", 300));
                Assert.True(board.WriteFirmware(true));
            }
            finally
            {
                repository.DevicesAddedRemoved -= handler;
            }
        }

        [Fact]
        public void FirmwareOf0x514IsWrittenFromIntelHexThroughItsBootloader()
        {
            GalraLixCapableDevice board = device("0514");
            string folder = TestPaths.NewStubDir();
            // Pages 10 to 15 hold no data: page 16 after them is written all the same.
            byte[] afterGap = Rom("00031111", 40);
            // The first chunk's end record is cut so the joined file has a single end record,
            // after the chunk at 0x2000.
            File.WriteAllText(Path.Combine(folder, "FWM_0514_3.HEX"),
                IntelHex(0x1200, Rom("00030000", 504)).Replace(":00000001FF\r\n", "") + IntelHex(0x2000, afterGap));
            int version;

            board.FirmwareFilesPath = folder;
            Assert.True(board.WriteFirmware(true));

            Assert.True(board.GetFirmwareVersion(out version));
            // The version comes from the first chunk's digits 00030000.
            Assert.Equal(30000, version);
            // hid-0514 holds the board's flash, and the chunk after the empty pages sits at offset
            // 0x2000.
            Assert.Equal(afterGap, File.ReadAllBytes(Path.Combine(stubDir, "hid-0514")).Skip(0x2000).Take(afterGap.Length));
        }

        [Fact]
        public void FirmwareWriteOf0x514FailsWhenTheBoardReportsAFailedErase()
        {
            GalraLixCapableDevice board = device("0514");
            string folder = TestPaths.NewStubDir();
            // The version the board holds, so the writes match its flash even where no erase took.
            File.WriteAllText(Path.Combine(folder, "FWM_0514_1.HEX"), IntelHex(0x1200, Rom("00010000", 100)));
            board.FirmwareFilesPath = folder;
            // This variable makes the board report the failed erase. It is cleared in finally so
            // later tests flash normally.
            Environment.SetEnvironmentVariable("HID0514_FLASH_FAULT", "0xF1");
            try
            {
                Assert.False(board.WriteFirmware(true));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HID0514_FLASH_FAULT", null);
            }
        }

        [Fact]
        public void FirmwareWriteOf0x514FailsOnAHexFileWithLfLineEnds()
        {
            GalraLixCapableDevice board = device("0514");
            string folder = TestPaths.NewStubDir();
            // Replacing CRLF with LF gives records that the HEX reader refuses, so the write
            // fails.
            File.WriteAllText(Path.Combine(folder, "FWM_0514_2.HEX"), IntelHex(0x1200, Rom("00020000", 100)).Replace("\r\n", "\n"));
            board.FirmwareFilesPath = folder;
            Assert.False(board.WriteFirmware(true));

            // The board, left in its boot loader, takes the next good file.
            File.WriteAllText(Path.Combine(folder, "FWM_0514_3.HEX"), IntelHex(0x1200, Rom("00030000", 100)));
            // Both files are in the folder and the higher number, 3, is picked, so the bad file is
            // not read again.
            Assert.True(board.WriteFirmware(true));
        }

        /// <summary>A firmware image: its version digits, then count bytes of code.</summary>
        internal static byte[] Rom(string version, int count)
        {
            // The version digits go in as ASCII, followed by count bytes of i × 7 cut to a byte;
            // for example, i = 37 gives 259, stored as 3.
            return System.Text.Encoding.ASCII.GetBytes(version).Concat(Enumerable.Range(0, count).Select(i => (byte)(i * 7))).ToArray();
        }

        /// <summary>Data records of 16 bytes from address, then the end record; CRLF line ends.</summary>
        internal static string IntelHex(int address, byte[] data)
        {
            var text = new System.Text.StringBuilder();
            // Records hold up to 16 bytes, and a shorter last record carries its true length.
            for (int offset = 0; offset < data.Length; offset += 16)
            {
                byte[] record = data.Skip(offset).Take(16).ToArray();
                int at = address + offset;
                // Only the low 16 bits of the address are written, high byte first, with record
                // type 0 for data.
                var bytes = new List<byte> { (byte)record.Length, (byte)(at >> 8), (byte)at, 0 };
                bytes.AddRange(record);
                // The checksum is the two's complement of the byte sum, so all bytes of a record
                // add to 0 mod 256; for a 16-byte record at 0x1200 the header alone adds 0x10 +
                // 0x12 = 0x22.
                bytes.Add((byte)(-bytes.Sum(b => b) & 0xFF));
                text.Append(":").Append(BitConverter.ToString(bytes.ToArray()).Replace("-", "")).Append("\r\n");
            }
            // The end record :00000001FF closes the text, which is why a caller joining two chunks
            // cuts it from the first.
            return text.Append(":00000001FF\r\n").ToString();
        }
    }
}
