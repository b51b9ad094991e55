/*
 * Runs the editor's live preview against simulated boards. The constructor points the boards'
 * state at a fresh folder, plugs in only 0x511 and 0x514, hands in the USB watchers and the WMI
 * model reader, and then reopens all three boards. The one test starts LightFX, finds the board
 * whose description is "M11x BusGift", and sets a timing and three LED actions. It checks that
 * nothing reaches the board's lights file until LFX_Update, and that the file then holds the
 * expected commands.
 */
using System;
using System.IO;
using System.Text;
using GarriVel.CommandCenter.Tools.Classes;
using GarriVel.GalraLix.Tools;
using LightFX;
using Xunit;
using PID0x511 = GarriVel.GalraLix.Communication.PID0x511.Classes;
using PID0x514 = GarriVel.GalraLix.Communication.PID0x514.Classes;
using PID0x516 = GarriVel.GalraLix.Communication.PID0x516.Classes;

namespace GarriVel.Tests.LightFX
{
    /// <summary>The editor's live preview through LightFX, as its PreviewManager calls it.</summary>
    [Collection("native state")]
    public class LightFXControllerTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a new folder, so a lights file left by an earlier test cannot
        /// satisfy the file checks below.
        /// </summary>
        private readonly string stubDir = TestPaths.NewStubDir();

        public LightFXControllerTests()
        {
            // This must be set before the boards are reopened, because their lights files are
            // written under this folder.
            Environment.SetEnvironmentVariable("GARRIVEL_STUB_DIR", stubDir);
            // 0x516, the board left unplugged, has no watcher, so the watched boards see no change.
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", "511,514");
            Environment.SetEnvironmentVariable("WMI_Win32_ComputerSystem_Model", "M17x");
            // The watchers must be handed in before any device is touched. HandIn sets each
            // watcher only if none is set yet, so later tests reuse the first ones.
            GarriVel.Tests.Lighting.LightingWatchers.HandIn();
            // The chassis board's model is the computer's, read from WMI.
            var chassis = (PID0x511.GalraLixCapableDeviceClass)PID0x511.GalraLixCapableDeviceRepository.Instance;
            ((ModelProviderClass)chassis.ModelProvider).WMIModelReader = new GarriVel.Stubs.Wmi.ModelReader();
            // A new stub folder powers the boards on afresh: every board is opened again.
            PID0x511.GalraLixCapableDeviceRepository.Instance.ForceConnection();
            PID0x514.GalraLixCapableDeviceRepository.Instance.ForceConnection();
            PID0x516.GalraLixCapableDeviceRepository.Instance.ForceConnection();
        }

        /// <summary>
        /// Only the board list and the model are cleared. GARRIVEL_STUB_DIR stays set until the
        /// next constructor replaces it.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GARRIVEL_HID_BOARDS", null);
            Environment.SetEnvironmentVariable("WMI_Win32_ComputerSystem_Model", null);
        }

        /// <summary>
        /// Scans each index that LightFX reports and compares the description exactly. It returns
        /// -1 when no description matches, which the test asserts against.
        /// </summary>
        private static int deviceIndex(LightFXController lightFX, string description)
        {
            uint num;
            lightFX.LFX_GetNumDevices(out num);
            for (uint index = 0; index < num; index++)
            {
                StringBuilder name;
                LFX_DeviceType type;
                // 255 is the description buffer size passed to LightFX.
                lightFX.LFX_GetDeviceDescription(index, out name, 255, out type);
                if (name.ToString() == description)
                    return (int)index;
            }
            return -1;
        }

        [Fact]
        public void PreviewColoursReachTheBoardInOneUpdateAtTheTempo()
        {
            var lightFX = new LightFXController(false, false);
            lightFX.LFX_Initialize();
            try
            {
                // The board not plugged in (0x516) is not offered.
                uint num;
                lightFX.LFX_GetNumDevices(out num);
                // The two devices are 0x511 and 0x514 from GARRIVEL_HID_BOARDS; 0x516 was opened
                // but is not plugged in.
                Assert.Equal(2u, num);
                var index = deviceIndex(lightFX, "M11x BusGift");
                Assert.NotEqual(-1, index);

                lightFX.LFX_SetTiming(300);
                var red = new LFX_ColorStruct(0xFF, 0xFF, 0x00, 0x00);
                lightFX.LFX_SetLightActionColorExByID((uint)index, 0, ActionEnum.Color, red, new LFX_ColorStruct(0xFF, 0, 0, 0));
                lightFX.LFX_SetLightActionColorExByID((uint)index, 1, ActionEnum.Color, red, new LFX_ColorStruct(0xFF, 0, 0, 0));
                lightFX.LFX_SetLightActionColorExByID((uint)index, 2, ActionEnum.Morph,
                    new LFX_ColorStruct(0xFF, 0x00, 0xFF, 0x00), new LFX_ColorStruct(0xFF, 0x00, 0x00, 0xFF));
                // The actions are only staged here: no lights file yet means no command has
                // reached the board before the update.
                Assert.False(File.Exists(Path.Combine(stubDir, "hid-0514.lights")));
                Assert.True(lightFX.LFX_Update());

                // LEDs 0 and 1 share one looping block in red; LED 2 morphs green to blue in its own.
                Assert.Equal("tempo 300\noverride 0\ndim 100 0\n" +
                             "0301000003F00F00\n0401000000000000\n" +
                             "01020000040F000F\n0402000000000000\n",
                             File.ReadAllText(Path.Combine(stubDir, "hid-0514.lights")));
            }
            finally
            {
                // Released in finally, so a failed assertion does not leave LightFX started for
                // the next test in the "native state" collection.
                lightFX.LFX_Release();
            }
        }
    }
}
