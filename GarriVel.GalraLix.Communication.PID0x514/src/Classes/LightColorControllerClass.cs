/*
 * Plays a visualization on the board: the tempo first, then every colour command, then a start
 * command.
 */
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Communication.PID0x514.Classes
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
            bool result = API.SendTimingCommand(data.Tempo);
            
            if (!result)
            {
                return false;
            }

            foreach (byte[] command in data.Commands)
            {
                // A failed command does not stop the loop; &= only records it, so the start below
                // is then skipped.
                result  &= API.SendCommand(command);
            }

            return result && API.SendStartCommand(data.OverridePowerStatus);
        }
    }
}
