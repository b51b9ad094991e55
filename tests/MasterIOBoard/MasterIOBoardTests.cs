/*
 * Drives the board API against the stub device chosen by environment variables, with one test per
 * job: connecting and reconnecting, sleep and resume, fans, vents and door, status replies, and
 * firmware flashing. Each test sets its variables first and then calls connect, which builds the
 * API and forces the connection controller onto the board. Dispose then disposes the controller
 * and clears the per-test variables. The firmware tests write an Intel HEX file into the test's
 * own directory, then compare what the board reports, or the bytes of its flash file, with what
 * was written. Environment variables are process-wide, so the class sits in the "native state"
 * collection, which xUnit never runs in parallel with the other classes in that collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;
using GarriVel.MasterIOBoard.Communication.PID0x513;
using GarriVel.Stubs.UsbWatcher;
using GarriVel.Tests.Lighting;
using Xunit;

namespace GarriVel.Tests.MasterIOBoard
{
    /// <summary>The master IO board jobs through APIRepository and 007's connection controller.</summary>
    [Collection("native state")]
    public class MasterIOBoardTests : IDisposable
    {
        /// <summary>
        /// A fresh directory per instance, and xUnit builds a new instance for each test, so no
        /// file left by an earlier test is seen.
        /// </summary>
        private readonly string stubDir = TestPaths.NewStubDir();
        private API api;
        private ConnectionController connection;

        public MasterIOBoardTests()
        {
            // Both variables are set before any test calls connect, so the board found is the
            // 0x513 one; a test later changes GARRIVEL_HID_BOARDS to unplug and replug it.
            Environment.SetEnvironmentVariable("GARRIVEL_STUB_DIR", stubDir);
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "513");
        }

        private void connect()
        {
            // The object initializer sets Watcher before Instance is read, so the API is produced
            // with a watcher for the board's product ID.
            api = new APIRepository { Watcher = new UsbBoardWatcher(DeviceSettings.ProductId) }.Instance;
            connection = new ObjectFactory().NewConnectionController(api);
            // ForceConnection connects at once, so the tests can assert Ready with no wait.
            connection.ForceConnection();
        }

        public void Dispose()
        {
            // connection stays null if a test failed before connect finished, so it is disposed
            // only when it was built.
            if (connection != null)
                ((IDisposable)connection).Dispose();
            // GARRIVEL_STUB_DIR is left alone because every instance sets a new one; the chassis
            // and flash-fault switches are cleared so that a switch set by one test never reaches
            // the next.
            foreach (string name in new[] { "GARRIVEL_HID_BOARDS", "HID0513_CHASSIS", "HID0513_FLASH_FAULT" })
                Environment.SetEnvironmentVariable(name, null);
        }

        private static bool waitFor(Func<bool> condition)
        {
            // Up to 50 checks. The sleep is in the iterator, so it runs only after a failed check,
            // giving about 5 seconds (50 × 100 ms) before the method returns false.
            for (int i = 0; i < 50; i++, Thread.Sleep(100))
                if (condition())
                    return true;
            return false;
        }

        [Fact]
        public void ConnectsResetsAndReconnectsAfterUnplugAndReplug()
        {
            connect();
            Assert.Equal(DeviceStatus.Ready, connection.Status);
            Assert.True(connection.Reset(ResetModifiers.NORMAL));

            // The test expects the unplug to show in Status at once, but gives the replug up to
            // the waitFor limit to become Ready again.
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "none");
            Assert.Equal(DeviceStatus.UnknownError, connection.Status);
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "513");
            Assert.True(waitFor(() => connection.Status == DeviceStatus.Ready));
        }

        [Fact]
        public void SleepSuspendsTheBoardAndResumeReopensIt()
        {
            connect();
            // Entering S3 is expected to close the board; resuming must reopen it before
            // returning, since Ready is asserted with no wait.
            connection.EnteringIntoS3();
            Assert.Equal(DeviceStatus.UnknownError, connection.Status);
            connection.ResumingFromS3();
            Assert.Equal(DeviceStatus.Ready, connection.Status);
        }

        [Fact]
        public void FanModeAndFixedSpeedAreSetAndReadBack()
        {
            connect();
            Assert.True(api.ReadSensorTemperature(SensorID.CPU).IsValid);

            api.SetFanControlMode(FanMode.MANUAL);
            // The mode is read through the concrete APIClass's HIDevice, so the check goes past
            // the API's own interface to the device.
            Assert.Equal(FanMode.MANUAL, ((APIClass)api).HIDevice.GetFanMode());
            api.SetFixedFanSpeed(FanID.GPU, 80);
            var fan = (FanElement)api.ReadRPMFan(FanID.GPU);
            Assert.True(fan.IsValid);
            Assert.Equal(80, fan.GetPercentage());
            // The percentage and the raw value are both checked: the 80 per cent set must come
            // back as 4000.
            Assert.Equal(4000, fan.GetValue());

            // Switching to FIXED_SPEED overrides the manual 80 per cent, and the GPU fan is then
            // expected at 100.
            api.SetFanControlMode(FanMode.FIXED_SPEED);
            Assert.Equal(100, ((FanElement)api.ReadRPMFan(FanID.GPU)).GetPercentage());
        }

        [Fact]
        public void ActiveVentsAndAutomaticDoorAnswerTheBoard()
        {
            connect();
            Assert.True(api.SetActiveVentingFixedPosition(VentsPosition.OPEN));
            Assert.True(api.SetActiveVentingFixedPositionPersistent(VentsPosition.CLOSED));
            Assert.True(api.SetActiveVentingPowerOnBehavior(VentsPosition.OPEN));
            Assert.True(api.SetActiveVentsTrigger(VentsReference.CPU_FAN, 3000));

            Assert.True(api.SupportAutomaticDoor);
            Assert.True(api.OpenDoor());
            // Only the first OpenDoor is expected to succeed; the call right after must return
            // false.
            Assert.False(api.OpenDoor());
        }

        [Fact]
        public void StatusRepliesAreParsedByTheirNibblesAndEcho()
        {
            // With HID0513_CHASSIS at 1, the board is expected to answer as model "iM_Series",
            // with no automatic door and the three thermal flags below.
            Environment.SetEnvironmentVariable("HID0513_CHASSIS", "1");
            connect();
            Assert.True(api.ReadModel(out string model));
            Assert.Equal("iM_Series", model);
            Assert.False(api.SupportAutomaticDoor);
            Assert.False(api.OpenDoor());
            Assert.Equal(ThermalConfiguration.CPU_COOLING | ThermalConfiguration.GPU_COOLING | ThermalConfiguration.ACTIVE_VENTING,
                api.ReadThermalConfiguration());
            // An ID cast from a bare 5 is expected to read as invalid rather than throw.
            Assert.False(api.ReadSensorTemperature((SensorID)5).IsValid);

            // The variable is read on each request, not only at connect: switching it to 0 after
            // connecting makes ReadModel fail.
            Environment.SetEnvironmentVariable("HID0513_CHASSIS", "0");
            Assert.False(api.ReadModel(out model));
        }

        [Fact]
        public void FirmwareUpgradeFlashesTheHexFileThroughTheBootloader()
        {
            connect();
            // The file carries the version digits 00010204; after the flash the board is expected
            // back in Ready and reporting version 10204.
            Assert.True(api.WriteFirmware(writeHexFile("00010204"), false));
            Assert.Equal(DeviceStatus.Ready, connection.Status);
            Assert.True(api.GetFirmwareVersion(out int version));
            Assert.Equal(10204, version);
        }

        [Fact]
        public void FirmwareUpgradeFailsWhenTheWriteCrcDiffers()
        {
            connect();
            // The fault is switched on after connect, so connecting is normal and only the flash
            // is affected.
            Environment.SetEnvironmentVariable("HID0513_FLASH_FAULT", "1");
            Assert.False(api.WriteFirmware(writeHexFile("00010204"), false));
            // After the failed write, the board is expected to stay in its bootloader and report
            // Hid.BootloaderPID.
            Assert.Equal(Hid.BootloaderPID, Hid.GetPID());
        }

        [Fact]
        public void FirmwareUpgradeFailsWhenTheBoardReportsAFailedErase()
        {
            connect();
            // The version the board holds, so the writes match its flash even where no erase took.
            Environment.SetEnvironmentVariable("HID0513_FLASH_FAULT", "0xF1");
            Assert.False(api.WriteFirmware(writeHexFile("00010000"), false));
        }

        [Fact]
        public void FirmwareUpgradeWritesEveryUsedPageOfTheApplicationArea()
        {
            connect();
            // Code on page 9 and constants on page 20, pages 10 to 19 unused (blank).
            byte[] image = LightingBoardsTests.Rom("00010205", 12 * 512 - 8);
            // These bytes are never in the HEX file, yet flash is compared with the whole image,
            // so the pages between the two blocks are expected to read 0xFF.
            for (int i = 512; i < 11 * 512; i++)
                image[i] = 0xFF;
            // Each IntelHex call ends with an end-of-file record; stripping it from the first part
            // leaves a single one at the very end, as the Intel HEX format requires.
            string hex = LightingBoardsTests.IntelHex(0x1200, image.Take(512).ToArray()).Replace(":00000001FF\r\n", "")
                + LightingBoardsTests.IntelHex(0x1200 + 11 * 512, image.Skip(11 * 512).ToArray());
            Assert.True(api.WriteFirmware(writeHex(hex), false));
            Assert.Equal(image, flash(0x1200, image.Length));

            // Pages 9 to 123: the whole application area.
            image = LightingBoardsTests.Rom("00010206", 0xF800 - 0x1200 - 8);
            // 0xF800 / 512 = 124, so this image runs from page 9 to the end of page 123.
            Assert.True(api.WriteFirmware(writeHex(LightingBoardsTests.IntelHex(0x1200, image)), false));
            Assert.Equal(image, flash(0x1200, image.Length));
        }

        [Fact]
        public void FirmwareUpgradeFailsOnAMissingOrLfOnlyHexFile()
        {
            connect();
            // ThrowsAny also accepts derived types, so a FileNotFoundException passes; the next
            // assert checks that the busy flag was cleared after the throw.
            Assert.ThrowsAny<IOException>(() => api.WriteFirmware(Path.Combine(stubDir, "missing.hex"), false));
            Assert.False(api.IsWritingFirmware);
            // A file whose lines end in a bare LF is expected to fail with false rather than
            // throw.
            Assert.False(api.WriteFirmware(writeHex(LightingBoardsTests.IntelHex(0x1200, LightingBoardsTests.Rom("00010204", 56)).Replace("\r\n", "\n")), false));
        }

        /// <summary>What the board's flash holds, kept by the stand-in in hid-0513.</summary>
        private byte[] flash(int address, int length)
        {
            // The flash file is a flat image indexed by address, so skipping address bytes gives
            // the flash starting at that address.
            return File.ReadAllBytes(Path.Combine(stubDir, "hid-0513")).Skip(address).Take(length).ToArray();
        }

        /// <summary>Intel HEX with the version digits at 0x1200 followed by some code bytes.</summary>
        private string writeHexFile(string version)
        {
            return writeHex(LightingBoardsTests.IntelHex(0x1200, LightingBoardsTests.Rom(version, 56)));
        }

        private string writeHex(string hex)
        {
            // Every call writes the same firmware.hex, so a later call in the same test replaces
            // the earlier file.
            string path = Path.Combine(stubDir, "firmware.hex");
            File.WriteAllText(path, hex);
            return path;
        }
    }
}
