using System.Collections.Generic;
using System.Linq;
using System.Text;
using GarriVel.GalraLix.Communication;
using GarriVel.GalraLix.Tools;
using GarriVel.MasterIOBoard.Communication;
using PID0x511 = GarriVel.GalraLix.Communication.PID0x511.Classes;
using PID0x514 = GarriVel.GalraLix.Communication.PID0x514.Classes;
using PID0x516 = GarriVel.GalraLix.Communication.PID0x516.Classes;

namespace LightFX
{
    /// <summary>
    /// LightFX session on the lighting boards plugged in (the editor's live preview): lights set by
    /// action and colours are kept per device and sent to the boards together by LFX_Update, at
    /// the tempo of LFX_SetTiming. The boards are each plug-in's shared device, the ones the device
    /// repository holds; a second repository is not made, as two would race to mark a board
    /// plugged or unplugged and one of them would miss the change.
    /// </summary>
    public class LightFXController
    {
        private readonly bool overridePowerStatus;
        private readonly bool turnOffUnusedLeds;
        private List<GalraLixCapableDevice> allDevices;
        private List<GalraLixCapableDevice> devices = new List<GalraLixCapableDevice>();
        private readonly Dictionary<GalraLixCapableDevice, Dictionary<uint, LightAction>> pendingLights =
            new Dictionary<GalraLixCapableDevice, Dictionary<uint, LightAction>>();
        private int timing;

        private class LightAction
        {
            public ActionEnum Action;
            public string Color1;
            public string Color2;
        }

        /// <param name="overridePowerStatus">The lights sent replace the boards' power status lights.</param>
        /// <param name="turnOffUnusedLeds">LEDs no light was set for are turned off on update.</param>
        public LightFXController(bool overridePowerStatus, bool turnOffUnusedLeds)
        {
            this.overridePowerStatus = overridePowerStatus;
            this.turnOffUnusedLeds = turnOffUnusedLeds;
        }

        public void LFX_Initialize()
        {
            allDevices = new List<GalraLixCapableDevice>
            {
                PID0x511.GalraLixCapableDeviceRepository.Instance,
                PID0x514.GalraLixCapableDeviceRepository.Instance,
                PID0x516.GalraLixCapableDeviceRepository.Instance
            };
            refreshDevices();
        }

        /// <summary>
        /// Ends the session; the devices stay open for the programs that share them.
        /// </summary>
        public void LFX_Release()
        {
            pendingLights.Clear();
            devices.Clear();
            allDevices = null;
        }

        /// <summary>
        /// The devices that answer now; later device indexes count in this list.
        /// </summary>
        public void LFX_GetNumDevices(out uint numDevices)
        {
            refreshDevices();
            numDevices = (uint)devices.Count;
        }

        /// <summary>
        /// The boards do not tell which kind of system they belong to, so the type is unknown.
        /// </summary>
        public bool LFX_GetDeviceDescription(uint devIndex, out StringBuilder devDesc, uint devDescSize, out LFX_DeviceType devType)
        {
            devType = LFX_DeviceType.LFX_DEVTYPE_UNKNOWN;
            devDesc = new StringBuilder((int)devDescSize);
            if (devIndex >= devices.Count)
                return false;

            var description = devices[(int)devIndex].Description ?? "";
            devDesc.Append(description.Length < devDescSize ? description : description.Substring(0, (int)devDescSize - 1));
            return true;
        }

        public void LFX_SetTiming(int timing)
        {
            this.timing = timing;
        }

        /// <summary>
        /// Sets the light (its LED number on the board) of the device to the action; the alpha of a
        /// colour is not sent.
        /// </summary>
        public bool LFX_SetLightActionColorExByID(uint devIndex, uint lightID, ActionEnum actionType,
            LFX_ColorStruct primaryColor, LFX_ColorStruct secondaryColor)
        {
            if (devIndex >= devices.Count)
                return false;

            var device = devices[(int)devIndex];
            if (!pendingLights.ContainsKey(device))
                pendingLights[device] = new Dictionary<uint, LightAction>();
            pendingLights[device][lightID] = new LightAction
            {
                Action = actionType,
                Color1 = toColorText(primaryColor),
                Color2 = toColorText(secondaryColor)
            };
            return true;
        }

        /// <summary>
        /// Sends the lights set since the last update: the lights that share action and colours go
        /// as one looping block. False when a board did not take them.
        /// </summary>
        public bool LFX_Update()
        {
            var result = true;
            var converter = new PacketConverter();
            foreach (var devicelights in pendingLights)
            {
                var commands = new List<byte[]>();
                var block = 0;
                uint usedLeds = 0;
                foreach (var sameAction in devicelights.Value.GroupBy(light => new { light.Value.Action, light.Value.Color1, light.Value.Color2 }))
                {
                    uint leds = 0;
                    foreach (var light in sameAction)
                        leds |= 1u << (int)light.Key;
                    usedLeds |= leds;
                    commands.AddRange(converter.ConvertToByteArray(sameAction.Key.Action, ++block, 1, leds,
                        sameAction.Key.Color1, sameAction.Key.Color2, true));
                }
                var unusedLeds = PacketConverter.AllLeds & ~usedLeds;
                if (turnOffUnusedLeds && unusedLeds != 0)
                    commands.AddRange(converter.ConvertToByteArray(ActionEnum.Black, ++block, 1, unusedLeds, "", "", true));

                var data = new VisualizationData
                {
                    Modifiers = ResetModifiers.DefaultLightsState,
                    Tempo = timing,
                    OverridePowerStatus = overridePowerStatus,
                    Commands = commands
                };
                result &= devicelights.Key.SetVisualization(data);
            }
            pendingLights.Clear();
            return result;
        }

        private void refreshDevices()
        {
            devices = allDevices == null
                ? new List<GalraLixCapableDevice>()
                : allDevices.FindAll(device => device.ConnectIfNeeded());
        }

        private static string toColorText(LFX_ColorStruct color)
        {
            return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", color.Alpha, color.Red, color.Green, color.Blue);
        }
    }
}
