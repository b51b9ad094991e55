/*
 * Reads the model name and firmware version through the API, but not while firmware is being
 * written; in that case the out values are "" and -1 and false is returned.
 */
using System;
using System.Collections.Generic;
using GarriVel.MasterIOBoard.Communication;

namespace GarriVel.GalraLix.Communication.PID0x514.Classes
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
            return API.ReadModel(out response);
		}

		public bool GetFirmwareVersion(out Int32 version)
		{
            if (API.IsWritingFirmware)
            {
                version = (-1);
                return false;
            }
            return API.GetFirmwareVersion(out version);
		}

        /// <summary>
        /// This board offers no light readback, so this check and CanReadLigthsColors always return
        /// false.
        /// </summary>
        public bool DefaultLigthsAreEqualTo(List<uint> data) {
            return false;
        }

		public bool CanReadLigthsColors() { return false; }
	}
}
