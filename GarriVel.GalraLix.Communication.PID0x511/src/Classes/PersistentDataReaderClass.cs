/*
 * Reads the model string and firmware version from the board through the LightsAPI in API,
 * refusing both while a firmware write is in progress so neither call reaches the API during an
 * upgrade. API must be set before use. Both light-colour checks always report false.
 */
using System.Collections.Generic;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.GalraLix.Communication.PID0x511.Classes
{
    public class PersistentDataReaderClass : PersistentDataReader
    {
        public LightsAPI API { get; set; }

        public bool ReadModelFromBoard(out string response)
        {
            if (API.IsWritingFirmware)
            {
                response = "";
                return false;
            }
            return (API.ReadModel(out response));
        }

        public bool GetFirmwareVersion(out int version)
        {
            if (API.IsWritingFirmware)
            {
                // -1 marks that no version was read.
                version = -1;
                return false;
            }
            return (API.GetFirmwareVersion(out version));
        }

        public bool DefaultLigthsAreEqualTo(List<uint> data)
        {
            return false;
        }

        public bool CanReadLigthsColors()
        {
            return false;
        }
    }
}
