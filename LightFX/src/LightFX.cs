using System.Collections.Generic;
using System.Linq;
using System.Text;
using GarriVel.GalraLix.Communication;
using GarriVel.GalraLix.Tools;
using GarriVel.GalraLix.Tools.Classes;
using GarriVel.MasterIOBoard.Communication;

namespace LightFX
{
    public enum LFX_DeviceType
    {
        LFX_DEVTYPE_UNKNOWN = 0x00,
        LFX_DEVTYPE_NOTEBOOK = 0x01,
        LFX_DEVTYPE_DESKTOP = 0x02,
        LFX_DEVTYPE_OTHER = 0xFF
    }

    public enum LFX_RESULT
    {
        LFX_SUCCESS = 0,
        LFX_FAILURE = 1,
        LFX_ERROR_NOINIT = 2,
        LFX_ERROR_NODEVS = 3,
        LFX_ERROR_NOLIGHTS = 4
    }

    /// <summary>
    /// A colour with its brightness (alpha).
    /// </summary>
    public struct LFX_ColorStruct
    {
        public byte brightness;
        public byte red;
        public byte green;
        public byte blue;

        public LFX_ColorStruct(byte brightness, byte red, byte green, byte blue)
        {
            this.brightness = brightness;
            this.red = red;
            this.green = green;
            this.blue = blue;
        }

        public override string ToString()
        {
            return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", brightness, red, green, blue);
        }
    }

    /// <summary>
    /// Lights on the plugged-in boards set one by one and shown together on LFX_Update: the
    /// lights that share an action and colours form one block of light commands, sent to their
    /// board as a live visualization at the set timing.
    /// </summary>
    public class LightFXController
    {
        private readonly bool overridePowerState;
        private readonly bool loop;
        private GalraLixDeviceRepository repository;
        private CommunicationService service;
        private int timing = 200;
        private readonly Dictionary<uint, Dictionary<uint, KeyValuePair<ActionEnum, string[]>>> lights =
            new Dictionary<uint, Dictionary<uint, KeyValuePair<ActionEnum, string[]>>>();

        /// <param name="overridePowerState">the visualization overrides the power-state lights</param>
        /// <param name="loop">each light's action repeats</param>
        public LightFXController(bool overridePowerState, bool loop)
        {
            this.overridePowerState = overridePowerState;
            this.loop = loop;
        }

        public LFX_RESULT LFX_Initialize()
        {
            repository = ObjectFactory.NewGalraLixDeviceRepository();
            service = new CommunicationServiceClass(repository);
            return LFX_RESULT.LFX_SUCCESS;
        }

        public LFX_RESULT LFX_Release()
        {
            if (repository == null)
                return LFX_RESULT.LFX_ERROR_NOINIT;
            repository.Dispose();
            repository = null;
            service = null;
            lights.Clear();
            return LFX_RESULT.LFX_SUCCESS;
        }

        public LFX_RESULT LFX_GetNumDevices(out uint numDevices)
        {
            numDevices = repository == null ? 0 : (uint)presentDevices().Count;
            return repository == null ? LFX_RESULT.LFX_ERROR_NOINIT : LFX_RESULT.LFX_SUCCESS;
        }

        public LFX_RESULT LFX_GetDeviceDescription(uint devIndex, out StringBuilder devDesc, int devDescSize, out LFX_DeviceType devType)
        {
            devDesc = new StringBuilder();
            devType = LFX_DeviceType.LFX_DEVTYPE_UNKNOWN;
            var device = deviceAt(devIndex);
            if (device == null)
                return LFX_RESULT.LFX_ERROR_NODEVS;
            var description = device.Description;
            devDesc.Append(description.Length > devDescSize ? description.Substring(0, devDescSize) : description);
            devType = device.DeviceType == DeviceType.BusGift ? LFX_DeviceType.LFX_DEVTYPE_NOTEBOOK : LFX_DeviceType.LFX_DEVTYPE_OTHER;
            return LFX_RESULT.LFX_SUCCESS;
        }

        public LFX_RESULT LFX_SetTiming(int newTiming)
        {
            timing = newTiming;
            return LFX_RESULT.LFX_SUCCESS;
        }

        public LFX_RESULT LFX_SetLightActionColorExByID(uint devIndex, uint lightID, ActionEnum actionType, LFX_ColorStruct primaryColor, LFX_ColorStruct secondaryColor)
        {
            if (deviceAt(devIndex) == null)
                return LFX_RESULT.LFX_ERROR_NODEVS;
            if (!lights.ContainsKey(devIndex))
                lights[devIndex] = new Dictionary<uint, KeyValuePair<ActionEnum, string[]>>();
            lights[devIndex][lightID] = new KeyValuePair<ActionEnum, string[]>(actionType, new[] { primaryColor.ToString(), secondaryColor.ToString() });
            return LFX_RESULT.LFX_SUCCESS;
        }

        /// <summary>
        /// Sends the lights set since the last update to their boards.
        /// </summary>
        public LFX_RESULT LFX_Update()
        {
            if (repository == null)
                return LFX_RESULT.LFX_ERROR_NOINIT;
            var result = LFX_RESULT.LFX_SUCCESS;
            foreach (var deviceLights in lights)
            {
                var device = deviceAt(deviceLights.Key);
                if (device == null) continue;
                var commands = new List<byte[]>();
                var block = 0;
                var converter = new PacketConverter();
                foreach (var group in deviceLights.Value.GroupBy(x => x.Value.Key + ";" + string.Join(";", x.Value.Value)))
                {
                    uint mask = 0;
                    foreach (var light in group)
                        mask |= 1u << (int)light.Key;
                    var action = group.First().Value;
                    commands.AddRange(converter.ConvertToByteArray(action.Key, ++block, 1, mask, action.Value[0], action.Value[1], loop));
                }
                var data = service.NewVisualizationData(ResetModifiers.None, timing, overridePowerState, commands);
                if (!service.SetVisualization(device.ProductId, data))
                    result = LFX_RESULT.LFX_FAILURE;
            }
            lights.Clear();
            return result;
        }

        private List<GalraLixCapableDevice> presentDevices()
        {
            return repository.AllDevices.FindAll(device => device.IsPresent);
        }

        private GalraLixCapableDevice deviceAt(uint devIndex)
        {
            if (repository == null) return null;
            var devices = presentDevices();
            return devIndex < devices.Count ? devices[(int)devIndex] : null;
        }
    }
}
