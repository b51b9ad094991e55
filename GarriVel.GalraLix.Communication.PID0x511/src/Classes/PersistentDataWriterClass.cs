/*
 * Forwards model, visualization and clear requests to the assigned lights API, refusing each with
 * false while that API reports a firmware flash in progress. Nothing is queued, so a refused write
 * is simply dropped.
 */
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.GalraLix.Communication.PID0x511.Classes
{
    public class PersistentDataWriterClass : PersistentDataWriter
    {
        /// <summary>
        /// Must be set before any method but SetDimligths is called, since the others dereference
        /// it first.
        /// </summary>
        public LightsAPI API { get; set; }

        public bool WriteModel(string modelName)
        {
            if(API.IsWritingFirmware)
            {
                return false;
            }
            return API.WriteModel(modelName);
        }

        public bool WriteVisualization(DataID id, VisualizationData data)
        {
            if (API.IsWritingFirmware)
            {
                return false;
            }

            bool result = true;

            // Each command packet gets its own start report; any send failure skips the closing
            // WriteFinished and returns false.
            foreach (byte[] packet in data.Commands)
            {
                if (!API.WriteStart(id))
                {
                    return false;
                }

                // With &=, one failed send keeps the result false, yet the remaining packets are
                // still started and sent.
                result &= API.SendCommand(packet);
            }

            // With an empty Commands list the result stays true, so only WriteFinished goes out.
            if (result)
            {
                result = API.WriteFinished();
            }
            else
            {
                return false;
            }
            return result;
        }

        public bool ClearVisualization(DataID id)
        {
            if (API.IsWritingFirmware)
            {
                return false;
            }
            return API.ClearVisualization(id);
        }

        public bool SetDimligths(bool dimligthsonbattery, DimLigthsMode mode, int Brightness)
        {
            return true;
        }
    }
}
