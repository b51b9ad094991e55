using System;
using System.Collections.Generic;
using GarriVel.MasterIOBoard.Communication;
using GarriVel.MasterIOBoard.Communication.Core;

namespace GarriVel.GalraLix.Communication.PID0x516.Classes
{
    /// <summary>
    /// Reader over the shared API. Model and firmware answers come from the API methods, which return
    /// a fixed model and version 0; colour reads are always reported as unsupported.
    /// </summary>
    public class PersistentDataReaderClass : PersistentDataReader
    {

        #region Properties

        public LightsAPI API { get; set; }

        #endregion

        #region Methods

        public bool ReadModelFromBoard(out String response)
        {
            return API.ReadModel(out response);
        }

        public bool GetFirmwareVersion(out int version)
        {
            return API.GetFirmwareVersion(out version);
        }

        public bool DefaultLigthsAreEqualTo(List<UInt32> data)
        {
            return false;
        }

        public bool CanReadLigthsColors()
        {
            return false;
        }


        #endregion

    }
}
