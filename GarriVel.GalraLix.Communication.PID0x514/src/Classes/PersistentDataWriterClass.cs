/*
 * Forwards persistent writes to the LightsAPI set in API, which must be assigned before use, and
 * refuses each call with false while the shared firmware-upgrade flag is set.
 */
using System;

using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.GalraLix.Communication.PID0x514.Classes
{
    public class PersistentDataWriterClass : PersistentDataWriter
    {
        public LightsAPI API { get; set; }

        public bool WriteModel(String modelName)
        {
            if (this.API.IsWritingFirmware)
                return false;

            return this.API.WriteModel(modelName);
        }

        public bool WriteVisualization(DataID id, VisualizationData data)
        {
            if (this.API.IsWritingFirmware)
                return false;

            // Each packet gets its own BULK_START. A failed start returns at once without
            // BULK_END, while a failed packet send is only recorded and the loop goes on; BULK_END
            // is sent only if every send succeeded.
            bool result = true;
            foreach (byte[] packet in data.Commands)
            {
                if (!this.API.WriteStart(id))
                    return false;

                result &= API.SendCommand(packet);
            }

            if (result)
                result = API.WriteFinished();

            return result;
        }

        public bool ClearVisualization(DataID id)
        {
            if (this.API.IsWritingFirmware)
                return false;

            return this.API.ClearVisualization(id);
        }

        private const byte NoDimLigthsOnBatteryPerc = 100;
        public bool SetDimligths(bool dimligthsonbattery, DimLigthsMode mode, int Brightness)
        {
            if (this.API.IsWritingFirmware)
                return false;

            // Without dimming on battery, brightness 100 is sent in place of the caller's value.
            if (!dimligthsonbattery)
                return this.API.SetDimligths(mode, NoDimLigthsOnBatteryPerc);

            return this.API.SetDimligths(mode, Brightness);
        }
    }
}
