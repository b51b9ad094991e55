/*
 * Sends a visualization to the board through LightsAPI and refuses while firmware is being
 * written.
 */
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Communication.PID0x511.Classes
{
    public class LightColorControllerClass : LightColorController
    {
        public LightsAPI API { get; set; }
        public bool SetVisualization(VisualizationData data)
        {
            if (API.IsWritingFirmware)
            {
                return false;
            }
            // Timing first, then every effect command, then start only if all of them went out.
            bool result = API.SendTimingCommand(data.Tempo);

            if (!result)
            {
                return false;
            }

            foreach (byte[] command in data.Commands)
            {
                // & is not short-circuit, so every command is still sent after one fails. For
                // example, if the second of three fails, the third still goes out, result is
                // false, and no start command follows.
                result &= API.SendCommand(command);
            }

            return result && API.SendStartCommand(data.OverridePowerStatus);
        }
    }
}
